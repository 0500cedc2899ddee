namespace ElvaRo.WPF.ChartingMVVM
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Diagnostics;
    using global::System.Drawing.Printing;
    using global::System.Windows;
    using global::System.Windows.Controls;
    using global::System.Windows.Input;
    using global::System.Windows.Markup;
    using global::ElvaRo.RenderingDefinitions;
    using global::ElvaRo.RenderingEngine;
    using global::ElvaRo.WPF.ChartingMVVM.Views;

    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector
    {
        /// <summary>
        /// HRESULT for out of memory; unchecked is needed because 0x8007000E does not fit in a
        /// signed int. It is compared with SharpDXException.ResultCode.Code when failures are
        /// classified after every candidate has failed.
        /// </summary>
        private const int E_OUTOFMEMORY = unchecked((int)0x8007000E);

        public LightningChart.ThemeBasics CustomDynamicTheme
        {
            get { return m_CustomDynamicTheme; }
            set
            {
                // The reference is stored without copying, and nothing is recolored until
                // UpdateCustomTheme runs. Later changes to the same object take effect at that
                // call.
                m_CustomDynamicTheme = value;
            }
        }

        /// <summary>
        /// Update all colors in this chart and all its 2D and 3D views and all new added series according to the CustomDynamicTheme. 
        /// </summary>
        public void UpdateCustomTheme()
        {
            // BeginUpdate and EndUpdate bracket the recoloring so the chart and all its views
            // change in one batch.
            BeginUpdate();
            _applyColorConfigInfoBasics(ColorTheme.CustomDynamicTheme);
            EndUpdate();
        }

        /// <summary>
        /// Gets a copy of the magma color theme.
        /// </summary>
        public LightningChart.ThemeBasics GetThemeMagma()
        {
            // Returns a rebuilt copy, so editing it leaves the built-in theme unchanged.
            return getDynamicTheme(RedMagmaTheme);
        }

        /// <summary>
        /// Gets a copy of the turquoise hexagon color theme.
        /// </summary>
        public LightningChart.ThemeBasics GetThemeTurquoiseHexagon()
        {
            return getDynamicTheme(TurquoiseHexagon);
        }

        /// <summary>
        /// Gets a copy of the auroras color theme.
        /// </summary>
        public LightningChart.ThemeBasics GetThemeAuroras()
        {
            return getDynamicTheme(Auroras);
        }

        /// <summary>
        /// Gets a copy of the paper sheet color theme.
        /// </summary>
        public LightningChart.ThemeBasics GetThemePaper()
        {
            return getDynamicTheme(Paper);
        }

        /// <summary>
        /// Gets a copy of the red carbon color theme.
        /// </summary>
        public LightningChart.ThemeBasics GetThemeRedCarbon()
        {
            return getDynamicTheme(RedCarbon);
        }

        /// <summary>
        /// Gets a copy of the brushed metal color theme.
        /// </summary>
        public LightningChart.ThemeBasics GetThemeBrushedMetal()
        {
            return getDynamicTheme(BrushedMetal);
        }

        /// <summary>
        /// Gets a copy of the cyber space world color theme.
        /// </summary>
        public LightningChart.ThemeBasics GetThemeWorldCyberSpace()
        {
            return getDynamicTheme(WorldCyberSpace);
        }

        /// <summary>
        /// This duplicates a given color theme
        /// </summary>
        /// <param name="themeToDuplicate"></param>
        /// <returns></returns>
        internal ThemeBasics getDynamicTheme(ThemeBasics themeToDuplicate)
        {
            // Only CustomPalette and View3DWallsColoring are rebuilt as new objects; every other
            // member is assigned as is. A ThemeBasics member that is not listed here keeps its
            // default in the copy. A null theme or palette throws.
            LightningChart.ThemeBasics theme = new LightningChart.ThemeBasics
            {
                AnnotationBorderColor = themeToDuplicate.AnnotationBorderColor,
                AnnotationTextColor = themeToDuplicate.AnnotationTextColor,
                AlphaLevel = themeToDuplicate.AlphaLevel,
                AxisLabelColor = themeToDuplicate.AxisLabelColor,
                AxisColor = themeToDuplicate.AxisColor,
                GridColor = themeToDuplicate.GridColor,
                BorderColor = themeToDuplicate.BorderColor,
                AxisTitleColor = themeToDuplicate.AxisTitleColor,
                BackgroundColor = themeToDuplicate.BackgroundColor,
                BackgroundGradientColor = themeToDuplicate.BackgroundGradientColor,
                ChartTitleColor = themeToDuplicate.ChartTitleColor,
                ColorSaturation = themeToDuplicate.ColorSaturation,
                ColorStrength = themeToDuplicate.ColorStrength,
                DataCursorResultTableTextColor = themeToDuplicate.DataCursorResultTableTextColor,
                ColorToGradient = themeToDuplicate.ColorToGradient,
                CustomDynamicBackgroundImage = themeToDuplicate.CustomDynamicBackgroundImage,
                CustomPalette = duplicateValueRangePalette(themeToDuplicate.CustomPalette),
                DynamicBackgroundFillStyle = themeToDuplicate.DynamicBackgroundFillStyle,
                DynamicBackgroundImage = themeToDuplicate.DynamicBackgroundImage,
                DynamicBackgroundLayout = themeToDuplicate.DynamicBackgroundLayout,
                ForceLabelsWhite = themeToDuplicate.ForceLabelsWhite,
                GradientStrength = themeToDuplicate.GradientStrength,
                LegendFillColor = themeToDuplicate.LegendFillColor,
                LegendFillGradientColor = themeToDuplicate.LegendFillGradientColor,
                LegendTextColor = themeToDuplicate.LegendTextColor,
                MarkerSingleColor = themeToDuplicate.MarkerSingleColor,
                MasterHueDeg = themeToDuplicate.MasterHueDeg,
                MultiColorAxis = themeToDuplicate.MultiColorAxis,
                MultiColorSeries = themeToDuplicate.MultiColorSeries,
                ScrollBarBackgroundFillColor = themeToDuplicate.ScrollBarBackgroundFillColor,
                ScrollBarFrontFillColor = themeToDuplicate.ScrollBarFrontFillColor,
                SectorSingleColor = themeToDuplicate.SectorSingleColor,
                SliceHueStep = themeToDuplicate.SliceHueStep,
                ZoomRectcolor = themeToDuplicate.ZoomRectcolor,
                View3DWallsColoring = duplicateWall3DColors(themeToDuplicate.View3DWallsColoring)
            };
            return theme;
        }

        /// <summary>
        /// This duplicates Wall3DColors.
        /// </summary>
        internal Wall3DColors duplicateWall3DColors(Wall3DColors wall3DColors)
        {
            LightningChart.Wall3DColors column = new LightningChart.Wall3DColors
            {
                Ambient = wall3DColors.Ambient,
                Diffuse = wall3DColors.Diffuse,
                Emissive = wall3DColors.Emissive,
                GridStrip1 = wall3DColors.GridStrip1,
                GridStrip2 = wall3DColors.GridStrip2,
                Specular = wall3DColors.Specular,
                SpecularPower = wall3DColors.SpecularPower
            };
            return column;
        }

        /// <summary>
        /// This duplicates ValueRangePalette.
        /// </summary>
        internal ValueRangePalette duplicateValueRangePalette(ValueRangePalette palette)
        {
            ValueRangePalette palette2 = new ValueRangePalette();

            // Empties the new palette so it holds exactly the source steps, in the same order.
            // Only the minimum value and the steps are copied.
            palette2.m_listSteps.Clear();
            palette2.m_dMinValue = palette.m_dMinValue;
            for (int i=0; i< palette.m_listSteps.Count; i++)
                palette2.m_listSteps.Add(duplicatePaletteColorStep(palette.m_listSteps[i]));

            return palette2;
        }

        public override string ToString()
        {
            return LC_NAME;
        }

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

        public RenderDeviceInfo GetRenderDeviceInfo()
        {
            // Asking for device info can start a full engine initialization, with its messages and
            // listener calls.
            if (m_rd == null)
                engineInit();

            RenderDeviceInfo info = new RenderDeviceInfo();

            // Full device details are read only in the CpuGpu or Gpu state. Otherwise only the
            // fields set below are filled in.
            if (m_rd != null  && (m_deviceState == DeviceState.DeviceAvailable
                || m_deviceState == DeviceState.DeviceAvailableOccluded))
            {
                info = GetCompleteRenderDeviceInfo();
            }

            info.MaxAntiAliasLevel = m_maxAntiAliasLevel;
            info.RendererDeviceType = m_deviceTypeCurrent;
            info.EngineName = info.RendererDeviceType.ToLongString();
            info.EngineNameShort = info.RendererDeviceType.ToShortString();
            info.DpiAware = m_bIsDPIAware;
            info.DpiXFactor = DpiHelper.DpiXFactor;
            info.DpiYFactor = DpiHelper.DpiYFactor;
            // DPI values are truncated, e.g. 143.9 becomes 143.
            info.DpiX = (int)(DpiHelper.SystemDPIReal.X);
            info.DpiY = (int)(DpiHelper.SystemDPIReal.Y);

            return info;
        }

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

        #region ChartCommon
        // Brings the automatic Y fit timer in line with its enabled state.
        private void fixDesignViewDocument()
        {
            if (m_chartType == ActiveView.ViewXY && m_viewXY != null && m_viewXY.m_zoomPanOptions != null && m_viewXY.m_zoomPanOptions.m_autoYFit != null)
            {
                bool bOldEn = m_viewXY.m_zoomPanOptions.m_autoYFit.m_bEnabled;
                bool bOldTimerEn = ChartTools.IsTimerEnabled(m_viewXY.m_zoomPanOptions.m_autoYFit.m_timerAutoFit);

                // Brings the timer in line with the flag: it is stopped when the flag is off, and
                // restarted through the Enabled property when the flag is on.
                if (!bOldEn && bOldTimerEn)
                {
                    m_viewXY.m_zoomPanOptions.m_autoYFit.m_timerAutoFit.Stop();
                }
                else if (!bOldTimerEn && bOldEn)
                {
                    m_viewXY.m_zoomPanOptions.m_autoYFit.Enabled = true;
                }
            }
        }

        // Reports a pending update time-out message, or stops the timer when there is none
        private void fireScreenSaverPreventionTimer(object sender, EventArgs e)
        {
            if (m_bDisposing) return;

            // With no pending message, the timer stops itself. Clearing the message after
            // reporting makes the next tick stop it.
            if (m_objTimeredErrorSender == null)
            {
                m_timerErrorPending.Stop();
                return;
                
            }

            HandleChartMessage(MessageSeverity.Warning, MessageType.Unknown, m_objTimeredErrorSender, this.m_strTimeredErrorMsg, "", this.m_bThrowTimeredError, null);
            m_objTimeredErrorSender = null;
            m_strTimeredErrorMsg = "";
        }

        // attemps to trigger on resize the surface repaints so the view doesnt stay black
        private void timeFire_ResizeEnd_Event(object sender, EventArgs e)
        {
            timeFire_ResizeEnd(null, null);
        }

        // attemps to trigger on resize the surface repaints so the view doesnt stay black
        private void timeFire_ResizeEnd(object sender, EventArgs e)
        {
            if (m_bDisposing) return;
            try
            {
                // Acts only before initialization or after a failed creation. A zero-size control
                // returns with the timer still running, so the next tick tries again.
                if (this.m_deviceState == DeviceState.DeviceNotAvailableWaitingCreationOnTimer || this.m_deviceState == DeviceState.DeviceNotAvailableSessionValid)
                {
                    if (this.ActualWidth <= 0 || this.ActualHeight <= 0) return;
                    m_timerRenderDeviceRecreater.Stop();
                    m_bDeviceCreatePending = true;
                    FullRepaint();
                }

            }catch{
                // After a failure the state becomes ResizeFailed, which this handler no longer
                // acts on.
                hostElementSetNull(true);
                m_deviceState = DeviceState.DeviceNotAvailableSessionInvalid;
            }

        }

        internal ChartModifierKeys getKeyboardModifiers()
        {
            return TypeConverters.ConvertModifierKeys(Keyboard.Modifiers);
        }

        /// <summary>
        /// Checks that a render device is available for capturing the chart.
        /// </summary>
        /// <returns>Returns true when a render device is available, otherwise false.</returns>
        private bool verifyCanUseScreenCaptureFeatures()
        {
            // The checks run in a fixed order, and the first that fails issues one warning with
            // the current stack trace and returns false without throwing.
            if (m_renderOptions == null)
            {
                HandleChartMessage(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, global::tastd.anfys(47954), new StackTrace().ToString(), false, null);
                return false;
            }

            if (m_renderOptions.m_deviceType == RendererDeviceType.None)
            {
                HandleChartMessage(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, global::tastd.anfys(47323), new StackTrace().ToString(), false, null);

                return false;
            }

            if (m_rd == null)
            {
                HandleChartMessage(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, global::tastd.anfys(47552), new StackTrace().ToString(), false, null);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if the chart screen capture reset timer is enabled.
        /// </summary>
        /// <returns>True if the timer is enabled, otherwise false.</returns>
        private bool isScreenCaptureTimerEnabled()
        {
            return ChartTools.IsTimerEnabled(m_tDrawTimer);
        }

        private ChartUpdateTypes getUpdateType()
        {
            // Sync is the default when no render options exist.
            if(m_renderOptions == null) return ChartUpdateTypes.Sync;
            return m_renderOptions.UpdateType;
        }

        /// <summary>
        /// Show Print Preview of Chart
        /// </summary>
        public void PrintPreview()
        {
            if (!verifyCanUseScreenCaptureFeatures())
                return;
            ChartPrintPreview preview = new ChartPrintPreview(this, null, null, false, getUpdateType(), isScreenCaptureTimerEnabled());
            ChartPrintCaptured += new ChartPrintCapturedHandler(preview.OnChartPrintCaptured);
            preview.ShowDialog();
            // A new delegate instance still removes the handler, because delegates compare equal
            // on target and method. It stays subscribed only while the modal dialog is open.
            ChartPrintCaptured -= new ChartPrintCapturedHandler(preview.OnChartPrintCaptured);
            preview.Dispose();
        }


        /// <summary>
        /// Show Print Preview of Chart
        /// </summary>
        /// <param name="header">Header to be printed</param>
        /// <param name="footer">Footer to be printed</param>
        /// <param name="autoCloseAfterPrint">Automatically closes after printed</param>
        public void PrintPreview(string header, string footer, bool autoCloseAfterPrint)
        {
            if (!verifyCanUseScreenCaptureFeatures())
                return;
            ChartPrintPreview preview = new ChartPrintPreview(this, header, footer, autoCloseAfterPrint, getUpdateType(), isScreenCaptureTimerEnabled());
            ChartPrintCaptured += new ChartPrintCapturedHandler(preview.OnChartPrintCaptured);
            preview.ShowDialog();
            ChartPrintCaptured -= new ChartPrintCapturedHandler(preview.OnChartPrintCaptured);
            preview.Dispose();
        }

        /// <summary>
        /// Prints the chart to the current default printer, with the raster image type.
        /// </summary>
        public void Print()
        {
            // Margins of -1 leave every page margin as stored or as the default.
            this.Print(
                type: ImageType.Raster,
                backgroundFill: false,
                graphFill: false,
                doubleRasterResolution: false,
                header: null,
                footer: null,
                keepAspectRatio: true,
                margins: new Thickness(-1));
        }

        /// <summary>
        ///  Shows the Print Setup Dialog and lets the user print chart with given page setup.
        /// </summary>
        /// <param name="reset">True to open the Page Setup Dialog with default settings.</param>
        /// <param name="print">True to print with the default printer.</param>
        public void PrintWithPageSetup(bool reset, bool print)
        {
            if (!verifyCanUseScreenCaptureFeatures())
                return;
            System.Windows.Forms.PageSetupDialog psd = new System.Windows.Forms.PageSetupDialog();
            // Reset runs before the settings are assigned below, so it does not undo them.
            if (reset)
            {
                psd.Reset();
            }
            PrintDocument doc = new PrintDocument();
            // When amwyr is set, the dialog receives that same object rather than a copy.
            // Otherwise it gets a clone of the default printer's settings.
            psd.PrinterSettings = m_printerSettings != null ? m_printerSettings : (PrinterSettings)doc.PrinterSettings.Clone();

            if (reset || m_pageSettings == null)
                psd.PageSettings = new PageSettings();
            else
                psd.PageSettings = (PageSettings)m_pageSettings.Clone();

            psd.AllowPrinter = true;
            psd.EnableMetric = true;
            psd.ShowNetwork = true;
            if (System.Windows.Forms.DialogResult.OK == psd.ShowDialog())
            {
                // Only the page settings are stored; Print then reads them from amwyp.
                m_pageSettings = (PageSettings)psd.PageSettings.Clone();
                if (print)
                {
                    Print();
                }
            }
        }

        /// <summary>
        /// Show the printer select dialog box i. e. "Print" dialog box
        /// </summary>
        public void PrintWithPrinterSelection()
        {
            if (!verifyCanUseScreenCaptureFeatures())
                return;
            System.Windows.Forms.PrintDialog printerSelectionDlg = new System.Windows.Forms.PrintDialog();
            printerSelectionDlg.Document = new PrintDocument();
            printerSelectionDlg.PrinterSettings = m_printerSettings != null ? m_printerSettings : new PrinterSettings();

            printerSelectionDlg.UseEXDialog = true;
            printerSelectionDlg.AllowCurrentPage = true;
            printerSelectionDlg.AllowPrintToFile = true;
            printerSelectionDlg.AllowSelection = true;
            printerSelectionDlg.AllowSomePages = true;
            printerSelectionDlg.ShowHelp = true;
            printerSelectionDlg.ShowNetwork = true;

            if (System.Windows.Forms.DialogResult.OK == printerSelectionDlg.ShowDialog())
            {
                // A clone of the chosen printer settings is kept for later dialogs. Printing
                // always follows OK.
                m_printerSettings = (PrinterSettings)printerSelectionDlg.PrinterSettings.Clone();
                Print();
            }
        }

        /// <summary>
        /// Reset page settings back to default
        /// </summary>
        public void ResetPageSettings()
        {
            // The next print or page setup starts from new PageSettings.
            m_pageSettings = null;
        }

        private void printHook(ElvaRo.Common.InternalEnums.Destination nephroid, string memo)
        {
            if (!verifyCanUseScreenCaptureFeatures())
                return;

            // The whole capture render runs under the lock. Sync status, amxcr and the resize memo
            // are swapped for this one render and then restored.
            lock (m_renderingStateLock)
            {
                RenderingState s0 = m_renderingState;
                int s1 = m_iBeginEndUpdateCount;

                m_renderingState = RenderingState.DrawingEnabled;
                m_iBeginEndUpdateCount = 0;
                m_bExporting = true;
                m_destinationGDI = nephroid;

                string oldm_resizeMessage = m_strDestinationGDIFilename;
                m_strDestinationGDIFilename = memo;

                m_bTriggerGDIRender = true;
                // m_bTriggerGDIRender is set just before this render call.
                amxpc(this, this, 1024u, "");

                m_bExporting = false;
                m_renderingState = s0;
                m_iBeginEndUpdateCount = s1;
                m_strDestinationGDIFilename = oldm_resizeMessage;
            }
        }

        /// <summary>
        /// Get size of TextBlock in pixels
        /// </summary>
        /// <param name="text">Text</param>
        /// <param name="font">Font</param>
        /// <returns>Size of TextBlock in pixels</returns>
        public PointFloat MeasureTextPX(System.String text, WpfFont font)
        {
            // The silent check comes first, so a missing renderer never produces the warning from
            // verifyCanUseScreenCaptureFeatures here. Missing options or a device type of None can
            // still warn.
            if(m_rd == null || amxcp == null)
                return new PointFloat(0,0);

            if(!verifyCanUseScreenCaptureFeatures())
                return new PointFloat(0, 0);

            ElvaRo.RenderingDefinitions.RectangleRD rect = m_rd.MeasureString(text, ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(font));

            return new PointFloat((float)(rect.Width), (float)(rect.Height));
        }

        public PointInt MeasureText(string text, WpfFont font)
        {
            if (m_rd == null || amxcp == null)
                return new PointInt(0, 0);

            if (!verifyCanUseScreenCaptureFeatures())
                return new PointInt(0, 0);

            ElvaRo.RenderingDefinitions.RectangleRD rect = m_rd.MeasureString(text, ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(font));

            // Unlike MeasureTextPX, the size is divided by amxbu and amxbv and truncated. Example:
            // width 101.5 with amxbu 1.25 gives 81.2, reported as 81.
            return new PointInt((int)(rect.Width / amxbu), (int)(rect.Height / m_fDPIYCoeff));
        }

        internal PointInt passTypeface(string text, FontRendering type)
        {
            // Uses the amxcp delegate directly, with no renderer check, warning or scaling.
            if (amxcp == null)
                return new PointInt(0, 0);
            ElvaRo.RenderingDefinitions.RectangleRD rect = amxcp(text, type);
            return new PointInt((int)(rect.Width), (int)(rect.Height));
        }

        internal bool DesignMode()
        {
            // Also true when called off the UI thread, not only in the designer.
            return !Dispatcher.CheckAccess() || System.ComponentModel.DesignerProperties.GetIsInDesignMode(this);
        }

        #region Public Printing

        public void Print(
          ImageType type,
          bool backgroundFill,
          bool graphFill,
          bool doubleRasterResolution,
          string header,
          string footer,
          bool keepAspectRatio,
          Thickness margins)
        {
            if (!verifyCanUseScreenCaptureFeatures())
                return;
            PageSettings ps = null;
            if (m_pageSettings != null)
            {
                // A clone, so the margin overrides below never change the stored page settings.
                ps = (PageSettings)m_pageSettings.Clone();
            }
            else
            {
                ps = new PageSettings();
            }
            
            ChartPrintDocument printDocument = new ChartPrintDocument(null, null, this, ps, new PrintDocument(), header, footer, getUpdateType(), isScreenCaptureTimerEnabled());
            ChartPrintCaptured += new ChartPrintCapturedHandler(printDocument.OnChartPrintCaptured);

            // Only non-negative margins override the page settings, so Thickness(-1) keeps them
            // all. Values are truncated, e.g. 25.7 becomes 25.
            if (0 <= margins.Bottom)
                ps.Margins.Bottom = (int)margins.Bottom;
            if (0 <= margins.Left)
                ps.Margins.Left = (int)margins.Left;
            if (0 <= margins.Right)
                ps.Margins.Right = (int)margins.Right;
            if (0 <= margins.Top)
                ps.Margins.Top = (int)margins.Top;

            printDocument.Print(type, backgroundFill, graphFill, doubleRasterResolution, header, footer, keepAspectRatio, ps);
            ChartPrintCaptured -= new ChartPrintCapturedHandler(printDocument.OnChartPrintCaptured);
        }
        #endregion

        #endregion
    }
}

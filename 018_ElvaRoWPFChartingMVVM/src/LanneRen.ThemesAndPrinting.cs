/*
 * Provides the chart's theme copies, rendering engine start-up, render device details and printing
 * entry points. Engine start-up tries device candidates in a fixed order, keeps the first engine
 * that starts, records each attempt's result and counts failed starts. GetRenderDeviceInfo starts
 * an engine if none exists, and each capture or print entry point first passes
 * verifyCanUseScreenCaptureFeatures. Page and printer choices persist in m_pageSettings and
 * m_printerSettings between the dialogs and Print. Preview and print helpers receive rendered
 * output by subscribing to TransformChanged only for the length of the call, and printHook forces
 * a render under m_renderingStateLock and restores the saved state afterwards.
 */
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
        /// The unchecked cast is required because the hexadecimal literal is above int.MaxValue, so
        /// it wraps to the negative int form of that HRESULT.
        /// </summary>
        private const int E_OUTOFMEMORY = unchecked((int)0x8007000E);

        /// <summary>
        /// Setting this only stores the theme object; the chart's colors change only when
        /// UpdateCustomTheme applies it.
        /// </summary>
        public LightningChart.ThemeBasics CustomDynamicTheme
        {
            get { return m_CustomDynamicTheme; }
            set
            {
                m_CustomDynamicTheme = value;
            }
        }

        /// <summary>
        /// Update all colors in this chart and all its 2D and 3D views and all new added series according to the CustomDynamicTheme. 
        /// </summary>
        public void UpdateCustomTheme()
        {
            // ApplyColorTheme runs between BeginUpdate and EndUpdate. It reads the theme stored in
            // m_CustomDynamicTheme, so assign CustomDynamicTheme before calling this.
            BeginUpdate();
            ApplyColorTheme(ColorTheme.CustomDynamicTheme);
            EndUpdate();
        }

        /// <summary>
        /// Gets a copy of the magma color theme.
        /// </summary>
        public LightningChart.ThemeBasics GetThemeMagma()
        {
            // Each GetTheme method returns a new duplicate from getDynamicTheme, so a caller can
            // edit the result and pass it to CustomDynamicTheme without altering the built-in
            // theme it came from.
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
            // Most values are assigned as they stand. CustomPalette and View3DWallsColoring are
            // rebuilt through their duplicate helpers, so the new theme does not share those
            // objects with the source. A null source throws NullReferenceException on the first
            // property read.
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
            // Builds a new Wall3DColors object and copies all seven values, so editing the
            // duplicate's walls leaves the source theme's walls untouched.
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
            // The new palette is created with its own step list, which is cleared before copying.
            // This way it ends up with exactly the source's steps in the same order, each passed
            // through CopyPaletteStep, along with the same minimum value.
            ValueRangePalette palette2 = new ValueRangePalette();

            palette2.m_listSteps.Clear();
            palette2.m_dMinValue = palette.m_dMinValue;
            // An empty source list gives a palette with no steps. A null palette throws on the
            // first field read.
            for (int i=0; i< palette.m_listSteps.Count; i++)
                palette2.m_listSteps.Add(CopyPaletteStep(palette.m_listSteps[i]));

            return palette2;
        }

        /// <summary>
        /// Returns the LC_NAME constant instead of the default type name.
        /// </summary>
        public override string ToString()
        {
            return LC_NAME;
        }

        internal void engineInit()
        {
            // Without render options there is no requested device type, so the current engine is
            // left in place and nothing is recorded.
            if (m_renderOptions == null)
            {
                return;
            }
            if (m_rd != null)
            {
                // The fields are cleared before the old engine is disposed, so nothing in the
                // chart still refers to a disposed engine while Dispose runs.
                IRenderingEngine previous = m_rd;
                m_rd = null;
                m_OrgEngine = null;
                previous.Dispose();
            }
            // Resets the device type, engine number and result list before the attempts. If every
            // candidate fails, they then show None, -1 and one result per failed attempt.
            m_rendererDeviceType = RendererDeviceType.None;
            m_iRenderEngine = -1;
            m_listEngineInitResults = new List<EngineInitResult>();

            // One settings object is shared by all attempts; only deviceType is changed per
            // candidate.
            EngineInitSettings settings = UpdateRenderParametersForThisFrame();

            RendererDeviceType[] candidates = GetDeviceCandidates(m_renderOptions.m_deviceType);
            foreach (RendererDeviceType candidate in candidates)
            {
                // Each candidate sets two choices: D11 candidates get RenderingEngine11 and the
                // others RenderingEngine9, while HardwareOnly candidates get DeviceType.Hardware
                // and the SoftwareOnly ones Software.
                bool d11 = candidate == RendererDeviceType.HardwareOnlyD11 || candidate == RendererDeviceType.SoftwareOnlyD11;
                bool hardware = candidate == RendererDeviceType.HardwareOnlyD11 || candidate == RendererDeviceType.HardwareOnlyD9;
                IRenderingEngine engine = null;
                bool inited = false;
                List<Exception> exceptions = new List<Exception>();
                try
                {
                    engine = d11 ? new global::ElvaRo.RenderingEngine11.RenderingEngine11() : new global::ElvaRo.RenderingEngine9.RenderingEngine9();
                    settings.deviceType = hardware ? DeviceType.Hardware : DeviceType.Software;
                    inited = engine.Initialize(this, settings);
                }
                catch (Exception ex)
                {
                    // Exceptions from the constructor or from Initialize are caught and kept, so
                    // the loop goes on to the next candidate instead of failing.
                    exceptions.Add(ex);
                    inited = false;
                }
                // Errors the engine gathered itself during start-up are added to the thrown ones,
                // so each result lists every known cause.
                if (engine != null && engine.GetInitException() != null)
                {
                    exceptions.AddRange(engine.GetInitException());
                }
                // A result is added for every candidate tried, whether it started or not. For
                // example, with Auto, a hardware D11 failure and a software D11 success give two
                // results, device type SoftwareOnlyD11 and m_iRenderEngine 11.
                m_listEngineInitResults.Add(new EngineInitResult(candidate, inited, exceptions, new List<EngineWarning>()));
                if (inited)
                {
                    m_rd = engine;
                    // The chart hears the engine's messages (LanneRen.InputAndLifetime's release unhooks it).
                    m_rd.EngineMessage += this.EngineMessage;
                    m_rendererDeviceType = candidate;
                    m_iRenderEngine = d11 ? 11 : 9;
                    // GetRenderDeviceInfo's MaxAntiAliasLevel (set nowhere else): the started engine's.
                    m_maxAntiAliasLevel = engine.MaxAntiAliasLevel();
                    // The string measurer is bound to one engine instance (LanneRen.LegendScaleLayout's engine swap rebinds it too).
                    setFontMeasurer(null);
                    // The first engine that starts wins; later candidates are never tried.
                    break;
                }
                if (engine != null)
                {
                    // A candidate that failed to start is disposed straight away, so only the
                    // chosen engine stays alive.
                    engine.Dispose();
                }
            }

            // Fires only after a successful start. GetRenderDeviceInfo is safe to call here
            // because m_rd is already set, so it does not re-enter engineInit.
            if (m_rd != null && RenderingEngineChanged != null)
            {
                RenderingEngineChanged(m_rendererDeviceType, GetRenderDeviceInfo(), this, DateTime.Now);
            }
            // The failed-start count that CheckVisualErrorReport (LightningChart.cs) compares with m_iEngineInitFailCountLimit before it
            // shows the engine error text (the device timer retries every 500 ms); a started engine clears it, so the text goes.
            m_iEngineInitFailCount = m_rd == null ? m_iEngineInitFailCount + 1 : 0;
            // A None request yields no candidates, so it resets the engine without reporting a
            // failure. A real request that found no working engine posts a recoverable error
            // listing every attempt's result.
            if (m_rd == null && candidates.Length > 0)
            {
                HandleChartMessage(MessageSeverity.RecoverableError, MessageType.RenderDeviceCreateFailed, this, EngineInitResultsToString(m_listEngineInitResults));
            }
        }

        // The engine candidates for a requested device type; engineInit hands each candidate the start settings of
        // LanneRen.EngineInfoAndEvents UpdateRenderParametersForThisFrame.
        private static RendererDeviceType[] GetDeviceCandidates(RendererDeviceType requested)
        {
            // Auto and AutoPreferD11 give the same four-step order, with D11 before D9 and
            // hardware before software. AutoPreferD9 swaps the engine families. Any single
            // concrete type is tried alone, with no fallback.
            switch (requested)
            {
                case RendererDeviceType.Auto:
                case RendererDeviceType.AutoPreferD11:
                    return new[] { RendererDeviceType.HardwareOnlyD11, RendererDeviceType.SoftwareOnlyD11, RendererDeviceType.HardwareOnlyD9, RendererDeviceType.SoftwareOnlyD9 };
                case RendererDeviceType.AutoPreferD9:
                    return new[] { RendererDeviceType.HardwareOnlyD9, RendererDeviceType.SoftwareOnlyD9, RendererDeviceType.HardwareOnlyD11, RendererDeviceType.SoftwareOnlyD11 };
                case RendererDeviceType.None:
                    return new RendererDeviceType[0];
                default:
                    return new[] { requested };
            }
        }

        public RenderDeviceInfo GetRenderDeviceInfo()
        {
            // Calling this without an engine tries to start one, so reading device info can create
            // the rendering engine as a side effect.
            if (m_rd == null)
                engineInit();

            RenderDeviceInfo info = new RenderDeviceInfo();

            // Full hardware details are read only when the device is available or available but
            // occluded. Otherwise the caller gets a default object filled only with the values set
            // below.
            if (m_rd != null  && (m_deviceState == DeviceState.DeviceAvailable
                || m_deviceState == DeviceState.DeviceAvailableOccluded))
            {
                info = GetCompleteRenderDeviceInfo();
            }

            // These values are filled in every case, even when no engine started, in which case
            // the device type is None.
            info.MaxAntiAliasLevel = m_maxAntiAliasLevel;
            info.RendererDeviceType = m_rendererDeviceType;
            info.EngineName = info.RendererDeviceType.ToLongString();
            info.EngineNameShort = info.RendererDeviceType.ToShortString();
            info.DpiAware = m_bIsDPIAware;
            info.DpiXFactor = DpiHelper.DpiXFactor;
            info.DpiYFactor = DpiHelper.DpiYFactor;
            // The casts truncate toward zero; for example, a real DPI of 144.0 becomes 144.
            info.DpiX = (int)(DpiHelper.SystemDPIReal.X);
            info.DpiY = (int)(DpiHelper.SystemDPIReal.Y);

            return info;
        }

        /// <summary>
        /// Only called after GetRenderDeviceInfo has checked that m_rd is not null.
        /// </summary>
        private RenderDeviceInfo GetCompleteRenderDeviceInfo()
        {
            ElvaRo.RenderingDefinitions.RenderDeviceInfo info = m_rd.GetRenderDeviceInfo();
            // Copies the engine's own device record field by field into the chart's public type.
            // The feature level is cast between the two enums by numeric value.
            return new RenderDeviceInfo()
            {
                AntiAliasingSupported = info.AntiAliasingSupported,
                Created = info.Created,
                Description = info.Description,
                FastVertexFormat = info.FastVertexFormat,
                HardwareVertexProcessing = info.HardwareVertexProcessing,
                IndexBufferMaxSize = info.IndexBufferMaxSize,
                IndexBuffers32Bit = info.IndexBuffers32Bit,
                PureDevice = info.PureDevice,
                ShaderModel3 = info.ShaderModel3,
                TextureMaxHeight = info.TextureMaxHeight,
                TextureMaxWidth = info.TextureMaxWidth,
                TexturesSizesNonPowerOf2 = info.TexturesSizesNonPowerOf2,
                VendorID = info.VendorID,
                RenderDeviceFeatureLevel = (DXFeatureLevel)info.RenderDeviceFeatureLevel,
                D2Dv11Supported= info.D2Dv11Supported,
                D3DImageUsed = info.D3DImageUsed,
                Memory = info.Memory,
                AllGPUs = info.AllGPUs,
                ActiveObjects = info.ActiveObjects
            };
        }

        #region ChartCommon
        // Brings the automatic Y fit timer in line with its enabled state.
        private void fixDesignViewDocument()
        {
            // Only acts for the XY view when every object on the path to the automatic Y fit
            // exists; other views are left alone.
            if (m_chartType == ActiveView.ViewXY && m_viewXY != null && m_viewXY.m_zoomPanOptions != null && m_viewXY.m_zoomPanOptions.m_autoYFit != null)
            {
                bool bOldEn = m_viewXY.m_zoomPanOptions.m_autoYFit.m_bEnabled;
                bool bOldTimerEn = ChartTools.IsTimerEnabled(m_viewXY.m_zoomPanOptions.m_autoYFit._timer);

                // A timer running while the feature is off is stopped. A stopped timer while the
                // feature is on is handled by assigning Enabled through the property so its setter
                // runs. When both agree, nothing changes.
                if (!bOldEn && bOldTimerEn)
                {
                    m_viewXY.m_zoomPanOptions.m_autoYFit._timer.Stop();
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
            // Timer ticks that arrive during disposal are ignored.
            if (m_bDisposing) return;

            // No pending message means the timer has no more work, so it stops itself.
            if (m_objTimeredErrorSender == null)
            {
                m_timerErrorPending.Stop();
                return;
                
            }

            // The pending message is posted as a warning and then cleared. The next tick then
            // finds no sender and stops the timer, so a single message takes at most two ticks to
            // post and shut the timer down.
            HandleChartMessage(MessageSeverity.Warning, MessageType.Unknown, m_objTimeredErrorSender, this.m_strTimeredErrorMsg, "", this.m_bThrowTimeredError, null);
            m_objTimeredErrorSender = null;
            m_strTimeredErrorMsg = "";
        }

        // attemps to trigger on resize the surface repaints so the view doesnt stay black
        private void timeFire_ResizeEnd_Event(object sender, EventArgs e)
        {
            // Forwards to timeFire_ResizeEnd with null arguments, which that handler does not use.
            timeFire_ResizeEnd(null, null);
        }

        // attemps to trigger on resize the surface repaints so the view doesnt stay black
        private void timeFire_ResizeEnd(object sender, EventArgs e)
        {
            if (m_bDisposing) return;
            try
            {
                // Only acts while the device is still waiting to be created; in any other device
                // state the resize end needs no work here.
                if (this.m_deviceState == DeviceState.DeviceNotAvailableWaitingCreationOnTimer || this.m_deviceState == DeviceState.DeviceNotAvailableSessionValid)
                {
                    // A zero or negative size returns before the recreate timer is stopped, so
                    // that timer keeps running until the chart has an area to draw into.
                    if (this.ActualWidth <= 0 || this.ActualHeight <= 0) return;
                    // Stops the recreate timer and marks a create as pending so that FullRepaint,
                    // not the timer, builds the device.
                    m_timerRenderDeviceRecreater.Stop();
                    m_bDeviceCreatePending = true;
                    FullRepaint();
                }

            }catch{
                // Any failure here unloads the chart and marks the session invalid, instead of
                // letting the exception escape the timer callback.
                UnloadChart(true);
                m_deviceState = DeviceState.DeviceNotAvailableSessionInvalid;
            }

        }

        internal ElvaRo.Common.InternalEnums.ModKeys getKeyboardModifiers()
        {
            // Reads the WPF modifier keys held at the moment of the call and converts them to the
            // shared enum.
            return ElvaRo.Common.InternalExtensions.InternalExtensions.ToModKeys(Keyboard.Modifiers);
        }

        /// <summary>
        /// Checks that a render device is available for capturing the chart.
        /// </summary>
        /// <returns>Returns true when a render device is available, otherwise false.</returns>
        private bool verifyCanUseScreenCaptureFeatures()
        {
            // The three checks run in order, and the first one that fails posts a warning with the
            // current stack trace and returns false. The false argument means the message is not
            // thrown.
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
            // This state is handed to the preview and print helpers when they are created.
            return ChartTools.IsTimerEnabled(m_tDrawTimer);
        }

        private ChartUpdateTypes getUpdateType()
        {
            // With no render options the update type falls back to Sync.
            if(m_renderOptions == null) return ChartUpdateTypes.Sync;
            return m_renderOptions.UpdateType;
        }

        /// <summary>
        /// Show Print Preview of Chart
        /// </summary>
        public void PrintPreview()
        {
            // Stops before opening a dialog when no render device can capture the chart.
            if (!verifyCanUseScreenCaptureFeatures())
                return;
            ChartPrintPreview preview = new ChartPrintPreview(this, null, null, false, getUpdateType(), isScreenCaptureTimerEnabled());
            // The preview listens to TransformChanged only while its modal dialog is open.
            // ShowDialog blocks, so the handler is removed after the dialog closes. A new delegate
            // with the same target and method removes the one that was added.
            TransformChanged += new TransformChangedEvent(preview.OnChartPrintCaptured);
            preview.ShowDialog();
            TransformChanged -= new TransformChangedEvent(preview.OnChartPrintCaptured);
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
            // Same flow as the parameterless preview; a null header and footer in that overload
            // print none.
            ChartPrintPreview preview = new ChartPrintPreview(this, header, footer, autoCloseAfterPrint, getUpdateType(), isScreenCaptureTimerEnabled());
            TransformChanged += new TransformChangedEvent(preview.OnChartPrintCaptured);
            preview.ShowDialog();
            TransformChanged -= new TransformChangedEvent(preview.OnChartPrintCaptured);
            preview.Dispose();
        }

        /// <summary>
        /// Prints the chart to the current default printer, with the raster image type.
        /// </summary>
        public void Print()
        {
            // A margin of -1 on every side makes the full overload keep the margins from the
            // stored or default page settings.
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
            // Reset is called before the settings below are assigned, so those assignments still
            // take effect.
            System.Windows.Forms.PageSetupDialog psd = new System.Windows.Forms.PageSetupDialog();
            if (reset)
            {
                psd.Reset();
            }
            PrintDocument doc = new PrintDocument();
            // Uses the printer last chosen in PrintWithPrinterSelection, or a clone of a new
            // PrintDocument's defaults.
            psd.PrinterSettings = m_printerSettings != null ? m_printerSettings : (PrinterSettings)doc.PrinterSettings.Clone();

            // Reset, or no stored settings, starts the dialog from new page settings. Otherwise it
            // edits a clone, so cancelling leaves the stored settings unchanged.
            if (reset || m_pageSettings == null)
                psd.PageSettings = new PageSettings();
            else
                psd.PageSettings = (PageSettings)m_pageSettings.Clone();

            psd.AllowPrinter = true;
            psd.EnableMetric = true;
            psd.ShowNetwork = true;
            if (System.Windows.Forms.DialogResult.OK == psd.ShowDialog())
            {
                // Only on OK are the chosen page settings stored, as a clone. Print then reads
                // them, and later dialogs start from them until ResetPageSettings.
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
            // Starts from the stored printer settings when there are any.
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
                // The chosen printer settings are cloned and kept for later dialogs before
                // printing starts.
                m_printerSettings = (PrinterSettings)printerSelectionDlg.PrinterSettings.Clone();
                Print();
            }
        }

        /// <summary>
        /// Reset page settings back to default
        /// </summary>
        public void ResetPageSettings()
        {
            // With no stored settings, the next Print and PrintWithPageSetup start from new
            // PageSettings.
            m_pageSettings = null;
        }

        private void printHook(ElvaRo.Common.InternalEnums.Destination nephroid, string memo)
        {
            if (!verifyCanUseScreenCaptureFeatures())
                return;

            // The lock keeps other code from changing the rendering state while a render is
            // forced.
            lock (m_renderingStateLock)
            {
                RenderingState s0 = m_renderingState;
                int s1 = m_iBeginEndUpdateCount;

                // Saves the state, then forces drawing on and the update count to zero, so the
                // render happens even inside a BeginUpdate block.
                m_renderingState = RenderingState.DrawingEnabled;
                m_iBeginEndUpdateCount = 0;
                m_bExporting = true;
                m_destinationGDI = nephroid;

                string oldm_resizeMessage = m_strDestinationGDIFilename;
                m_strDestinationGDIFilename = memo;

                m_bTriggerGDIRender = true;
                // m_bTriggerGDIRender is set just before this render call. If the render throws,
                // the state is still restored.
                try
                {
                    amxpc(this, this, 1024u, "");
                }
                finally
                {
                    m_bExporting = false;
                    // The finally block restores the saved state, count, export flag and file name
                    // whether the render returns or throws.
                    m_renderingState = s0;
                    m_iBeginEndUpdateCount = s1;
                    m_strDestinationGDIFilename = oldm_resizeMessage;
                }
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
            // With no engine this returns a zero size before verifyCanUseScreenCaptureFeatures
            // runs, so no warning is posted for that case.
            if(m_rd == null || amxcp == null)
                return new PointFloat(0,0);

            if(!verifyCanUseScreenCaptureFeatures())
                return new PointFloat(0, 0);

            ElvaRo.RenderingDefinitions.RectangleRD rect = m_rd.MeasureString(text, ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(font));

            // Returns the engine's measurement as it is, with no division.
            return new PointFloat((float)(rect.Width), (float)(rect.Height));
        }

        public PointInt MeasureText(string text, WpfFont font)
        {
            if (m_rd == null || amxcp == null)
                return new PointInt(0, 0);

            if (!verifyCanUseScreenCaptureFeatures())
                return new PointInt(0, 0);

            ElvaRo.RenderingDefinitions.RectangleRD rect = m_rd.MeasureString(text, ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(font));

            // Divides the width by amxbu and the height by m_fDPIYCoeff, then truncates. For
            // example, a height of 30 with a coefficient of 1.5 gives 20.
            return new PointInt((int)(rect.Width / amxbu), (int)(rect.Height / m_fDPIYCoeff));
        }

        internal bool DesignMode()
        {
            // Also true when called from a thread other than the chart's dispatcher thread, not
            // only in the designer.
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
            // The stored page settings are cloned, so the margin overrides below apply only to
            // this print job and do not change m_pageSettings.
            PageSettings ps = null;
            if (m_pageSettings != null)
            {
                ps = (PageSettings)m_pageSettings.Clone();
            }
            else
            {
                ps = new PageSettings();
            }
            
            PrintAsyncUtil printDocument = new PrintAsyncUtil(null, null, this, ps, new PrintDocument(), header, footer, getUpdateType(), isScreenCaptureTimerEnabled());
            // The print helper receives rendered pages through TransformChanged. It is subscribed
            // only around the printDocument.Print call and removed when that call returns.
            TransformChanged += new TransformChangedEvent(printDocument.PrintRenderedPage);

            // Only margins of zero or more replace the page margins; negative sides keep their
            // current value. Fractions are truncated, for example 25.7 becomes 25.
            if (0 <= margins.Bottom)
                ps.Margins.Bottom = (int)margins.Bottom;
            if (0 <= margins.Left)
                ps.Margins.Left = (int)margins.Left;
            if (0 <= margins.Right)
                ps.Margins.Right = (int)margins.Right;
            if (0 <= margins.Top)
                ps.Margins.Top = (int)margins.Top;

            printDocument.Print(type, backgroundFill, graphFill, doubleRasterResolution, header, footer, keepAspectRatio, ps);
            TransformChanged -= new TransformChangedEvent(printDocument.PrintRenderedPage);
        }
        #endregion

        #endregion
    }
}

/*
 * Reports render device details, handles timers for deferred warnings and device recreation,
 * prints, previews and exports the chart, measures text, and copies color themes. Every explicit
 * rendering entry point first passes CheckDrawingReady. Preview and print attach a helper's
 * RenderFinishedOnChart to ImageDrawnOnChart only while that helper works, then detach it. Page
 * and printer choices made in dialogs are kept in m_pageSettings and m_printerSettings for later
 * Print calls. Export swaps the rendering state under m_renderingStateLock, triggers one render
 * and restores the state in a finally block.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Printing;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting {
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable{

        #region INIT RenderDevice

        /// <summary>
        /// Copies the engine's device description into the chart's own RenderDeviceInfo type,
        /// member by member, casting the feature level between the two enum types. It dereferences
        /// m_rd without a check, so callers must ensure an engine exists, as GetRenderDeviceInfo
        /// does.
        /// </summary>
        private RenderDeviceInfo GetRenderDeviceInfoFromEngine()
        {
            ElvaRo.RenderingDefinitions.RenderDeviceInfo info = m_rd.GetRenderDeviceInfo();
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

        /// <summary>
        /// Gets the render device info: the engine's device details while an engine exists, and the chart's
        /// anti-aliasing level, device type and DPI settings. There is no separate engine state or deferred
        /// engine start, so an existing engine stands for both.
        /// </summary>
        public RenderDeviceInfo GetRenderDeviceInfo()
        {
            // An empty info object is the fallback when no engine exists; the chart-side members
            // below are filled in either case.
            RenderDeviceInfo info = new RenderDeviceInfo();

            if (m_rd != null)
            {
                info = GetRenderDeviceInfoFromEngine();
            }

            // These values come from the chart, not the engine, so they are set after the engine
            // copy and are present even when m_rd is null.
            info.MaxAntiAliasLevel = m_maxAntiAliasLevel;
            info.RendererDeviceType = m_deviceTypeCurrent;
            // Both engine names are derived from the current device type rather than read from the
            // engine, so they name the selected type even before a device exists.
            info.EngineName = info.RendererDeviceType.ToLongString();
            info.EngineNameShort = info.RendererDeviceType.ToShortString();
            info.DpiAware = m_bIsDPIAware;
            info.DpiXFactor = DpiHelper.DpiXFactor;
            info.DpiYFactor = DpiHelper.DpiYFactor;
            // The real system DPI is truncated to an integer, so 143.9 becomes 143.
            info.DpiX = (int)(DpiHelper.SystemDPIReal.X);
            info.DpiY = (int)(DpiHelper.SystemDPIReal.Y);

            return info;
        }

        #endregion Initialization




        /// <summary>
        /// Brings the auto Y-fit timer in line with the auto Y-fit enabled flag, but only in the XY
        /// view and only when the whole chain of objects is non-null. A running timer with fit
        /// disabled is stopped. A stopped timer with fit enabled is handled by assigning true
        /// through the Enabled property instead of the m_bEnabled field, so the property's own
        /// logic runs. When both agree, nothing is changed.
        /// </summary>
        private void RefreshAutoFitTimerStatusForViewXY()
        {
            if (m_chartType == ActiveView.ViewXY && m_viewXY != null 
                && m_viewXY.m_zoomPanOptions != null && m_viewXY.m_zoomPanOptions.m_autoYFit != null)
            {
                bool bAutoFitEnabled = m_viewXY.m_zoomPanOptions.m_autoYFit.m_bEnabled;
                bool bTimerEnabled = ChartTools.IsTimerEnabled(m_viewXY.m_zoomPanOptions.m_autoYFit.m_timerAutoFit);

                if (!bAutoFitEnabled && bTimerEnabled)
                    m_viewXY.m_zoomPanOptions.m_autoYFit.m_timerAutoFit.Stop();
                else if (!bTimerEnabled && bAutoFitEnabled)
                    m_viewXY.m_zoomPanOptions.m_autoYFit.Enabled = true;
            }
        }






        #region TIMER EVENTS
        
        /// <summary>
        /// Catches events when the ErrorPending timer is triggered.
        /// </summary>
        void m_timerErrorPending_Tick(object sender, EventArgs e)
        {
            // Ticks that arrive once disposal has begun are ignored.
            if (m_bDisposing)
                return;

            // Nothing is waiting to be reported, so the timer is stopped instead of ticking idly.
            if (m_objTimeredErrorSender == null)
            {
                m_timerErrorPending.Stop();
                return;
            }
            // Reports the stored message as a warning and uses the stored throw flag. Clearing the
            // sender afterwards means the next tick takes the branch above and stops the timer, so
            // one stored message is reported once.
            HandleChartMessage(MessageSeverity.Warning, MessageType.Unknown, m_objTimeredErrorSender, m_strTimeredErrorMsg, "", m_bThrowTimeredError);
            m_objTimeredErrorSender = null;
            m_strTimeredErrorMsg = "";
        }

        /// <summary>
        /// Catches events when m_timerRenderDeviceRecreater is triggered. The main thread DX render device recreation is called in this event.
        /// </summary>
        void m_timerRenderDeviceRecreater_Elapsed(object sender, EventArgs e)
        {
            // The elapsed event and the tick event share one handler, so recreation follows the
            // same rules whichever timer type raises it.
            m_timerRenderDeviceRecreater_Tick(null, null);
        }

        void m_timerRenderDeviceRecreater_Tick(object sender, EventArgs e)
        {
            if (m_bDisposing)
                return;
            try
            {
                // Only the two waiting states lead to a recreation attempt; in any other state the
                // tick does nothing.
                if (m_deviceState == DeviceState.DeviceNotAvailableWaitingCreationOnTimer ||
                    m_deviceState == DeviceState.DeviceNotAvailableSessionValid)
                {
                    // With a zero-size control the timer is left running, so the attempt repeats
                    // on later ticks until the control has area.
                    if (ActualWidth <= 0 || ActualHeight <= 0)
                        return;

                    // The timer is stopped first so no further tick starts a second attempt, and
                    // the pending flag is set before FullRepaint so that the repaint sees a device
                    // creation is due.
                    m_timerRenderDeviceRecreater.Stop();
                    m_bDeviceCreatePending = true;
                    FullRepaint();
                }
            }
            catch
            {
                // Any failure drops the devices and marks the session invalid, a state the check
                // above does not handle, so later ticks skip recreation.
                DisposeDevices(true);
                m_deviceState = DeviceState.DeviceNotAvailableSessionInvalid;
            }
        }
  
        /// <summary>
        /// Translates the current WPF keyboard modifiers into the internal ModKeys enumeration.
        /// </summary>
        internal ElvaRo.Common.InternalEnums.ModKeys GetModifierKeys()
        {
            return System.Windows.Input.Keyboard.Modifiers.ToModKeys();
        }
        #endregion TIMER EVENTS

        #region PRINTING

        /// <summary>
        /// Gate for printing, previewing, exporting and the public text measuring. The checks run
        /// in order: rendering options exist, a device type other than None is selected, an engine
        /// exists. The first check that fails posts a warning that does not throw, with the current
        /// stack trace, and returns false.
        /// </summary>
        private bool CheckDrawingReady()
        {
            if (m_renderOptions == null)
            {
                HandleChartMessage(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, "Trying to render image without proper rendering options defined. This is not allowed. Please define RenderingOptions variable properly.", new StackTrace().ToString(), false);
                return false;
            }

            if (m_renderOptions.m_deviceType == RendererDeviceType.None)
            {
                HandleChartMessage(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, "Trying to explicitly render image (printing, copying image to clipboard etc.) with device type selection set to \"None\". As no device is selected to be used, no rendering can be done. Please select proper engine type from RenderingOptions.", new StackTrace().ToString(), false);
                return false;
            }

            if (m_rd == null)
            {
                HandleChartMessage(MessageSeverity.Warning, MessageType.MissingRenderDevice, this, "Trying to explicitly render image (printing, copying image to clipboard etc.) without valid device. Without valid device no rendering can be done. Device could be currently reinitializing so the problem might subside by retrying later. ChartMessage event should contain other warnings about not being able to initialize the engine or GetLastEngineInitResults() method can be used to find out why engine initialization failed.", new StackTrace().ToString(), false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The result is handed to Preview and Printer along with the update type.
        /// </summary>
        private bool IsDrawTimerEnabled() { return ChartTools.IsTimerEnabled(m_tDrawTimer);  }

        /// <summary>
        /// Falls back to Sync when no rendering options are set, so helpers always receive a
        /// defined update type.
        /// </summary>
        private ChartUpdateTypes CurrentChartUpdateType()
        {
            if (m_renderOptions == null)
                return ChartUpdateTypes.Sync;
            return m_renderOptions.UpdateType;
        }

        /// <summary>
        /// Show the print preview of the chart control.
        /// </summary>
        public void PrintPreview()
        {
            if (!CheckDrawingReady())
                return;

            // Default preview: no header, no footer, no automatic close after printing.
            Preview prv = new Preview(this, null, null, false, CurrentChartUpdateType(), IsDrawTimerEnabled());
            // ShowDialog blocks until the preview closes, so the handler is attached only for the
            // dialog's lifetime. Removing it with a new delegate works because delegates compare
            // equal by target and method.
            ImageDrawnOnChart += new ImageDrawnHandler(prv.RenderFinishedOnChart);
            prv.ShowDialog();
            ImageDrawnOnChart -= new ImageDrawnHandler(prv.RenderFinishedOnChart);
            // The preview is disposed only after its handler has been detached, so no later
            // ImageDrawnOnChart event reaches a disposed object.
            prv.Dispose();
        }

        /// <summary>
        /// Show the print preview of the chart control, with header and footer texts. On print, the chart can be closed automatically.
        /// </summary>
        /// <param name="autoCloseAfterPrint">Close the chart automatically after printing.</param>
        /// <param name="footer">Footer text.</param>
        /// <param name="header">Header text.</param>
        public void PrintPreview(string header, string footer, bool autoCloseAfterPrint)
        {
            if (!CheckDrawingReady())
                return;

            // Same attach, show, detach and dispose sequence as the parameterless overload,
            // passing the header, footer and auto-close choice through to the preview.
            Preview prv = new Preview(this, header, footer, autoCloseAfterPrint, CurrentChartUpdateType(), IsDrawTimerEnabled());
            ImageDrawnOnChart += new ImageDrawnHandler(prv.RenderFinishedOnChart);
            prv.ShowDialog();
            ImageDrawnOnChart -= new ImageDrawnHandler(prv.RenderFinishedOnChart);
            prv.Dispose();
        }





        /// <summary>
        /// Prints the chart as a raster image with default settings, keeping the aspect ratio.
        /// </summary>
        public void Print()
        {
            // Thickness(-1) makes every margin negative, which Print treats as "keep the page
            // settings' margins". The other defaults are a raster image, no background or graph
            // fill, single resolution, no header or footer, and a kept aspect ratio.
            Print(ImageType.Raster, false, false, false, null, null, true, new Thickness(-1));
        }

        /// <summary>
        /// Shows a page setup dialog seeded from the stored settings. With reset true the dialog is
        /// reset and starts from a fresh PageSettings; otherwise it starts from a clone of
        /// m_pageSettings when one exists.
        /// </summary>
        public void PrintWithPageSetup(bool reset, bool print)
        {
            if (!CheckDrawingReady())
                return;

            System.Windows.Forms.PageSetupDialog pageSetup = new System.Windows.Forms.PageSetupDialog();
            if (reset)
                pageSetup.Reset();

            PrintDocument pd = new PrintDocument();
            // Without stored printer settings, a clone of a new PrintDocument's settings is used.
            // A stored instance is passed in as it is, while page settings are always given as a
            // copy.
            pageSetup.PrinterSettings = m_printerSettings == null ? (PrinterSettings)pd.PrinterSettings.Clone() : m_printerSettings;
            if (reset || m_pageSettings == null)
                pageSetup.PageSettings = new PageSettings();
            else
                pageSetup.PageSettings = (PageSettings)m_pageSettings.Clone();
            pageSetup.AllowPrinter = true;
            pageSetup.EnableMetric = true;
            pageSetup.ShowNetwork = true;

            // Only OK stores the edited page settings, as a clone, and optionally prints with the
            // default Print(). Cancel leaves m_pageSettings unchanged.
            if (System.Windows.Forms.DialogResult.OK == pageSetup.ShowDialog())
            {
                m_pageSettings = (PageSettings)pageSetup.PageSettings.Clone();
                if (print)
                    Print();
            }
        }

        /// <summary>
        /// Shows the extended print dialog with every page-range option enabled. Only on OK are the
        /// chosen printer settings cloned into m_printerSettings, and the chart then prints with
        /// the default Print().
        /// </summary>
        public void PrintWithPrinterSelection()
        {
            if (!CheckDrawingReady())
                return;

            System.Windows.Forms.PrintDialog pDial = new System.Windows.Forms.PrintDialog();
            pDial.Document = new PrintDocument();
            pDial.PrinterSettings = m_printerSettings == null ? new PrinterSettings() : m_printerSettings;
            pDial.UseEXDialog = true;
            pDial.AllowCurrentPage = true;
            pDial.AllowPrintToFile = true;
            pDial.AllowSelection = true;
            pDial.AllowSomePages = true;
            pDial.ShowHelp = true;
            pDial.ShowNetwork = true;
            if (System.Windows.Forms.DialogResult.OK == pDial.ShowDialog())
            {
                m_printerSettings = (PrinterSettings)pDial.PrinterSettings.Clone();
                Print();
            }
        }

        /// <summary>
        /// After this, Print builds a fresh PageSettings and PrintWithPageSetup starts from
        /// defaults until new settings are saved.
        /// </summary>
        public void ResetPageSettings()
        {
            m_pageSettings = null;
        }




        /// <summary>
        /// Renders the chart once to the given destination and file name on the calling thread,
        /// then puts the rendering state back.
        /// </summary>
        private void Export(ElvaRo.Common.InternalEnums.Destination destination, string fileName)
        {
            if (!CheckDrawingReady())
                return;

            // The temporary state change is made while holding m_renderingStateLock, so other code
            // that takes the same lock never sees the swapped values.
            lock (m_renderingStateLock)
            {
                //Temporarily switch to main-thread external rendering target without threading.
                RenderingState stateBackup = m_renderingState;
                // The begin/end update nesting count is saved and cleared for the duration, then
                // restored in the finally block, so any BeginUpdate the caller has open is still
                // in effect afterwards.
                int iCount = m_iBeginEndUpdateCount;
                m_renderingState = RenderingState.DrawingEnabled;
                m_iBeginEndUpdateCount=0;
                m_bExporting = true;
                //Save export destination.
                m_destinationGDI = destination;
                string fileNameBackup = m_strDestinationGDIFilename;
                m_strDestinationGDIFilename = fileName;
                // The destination and the trigger flag are left as set; only the filename,
                // rendering state, count and exporting flag are restored below.
                m_bTriggerGDIRender = true;
                
                // This call performs the render synchronously on the calling thread, which is why
                // the state can be restored immediately after it returns. If it throws, the
                // restore lines below still run.
                try
                {
                    ChildPropertyChanged(this, this, 1024u, "");
                }
                finally
                {
                    //Restore state and end update.
                    m_bExporting = false;
                    m_renderingState = stateBackup;
                    m_iBeginEndUpdateCount = iCount;
                    m_strDestinationGDIFilename = fileNameBackup;
                }
            }
        }

  
        /// <summary>
        /// Measures text (and returns string results in floats without rounding / truncating). Works from UI thread.
        /// </summary>
        /// <param name="text">Text to be measured</param>
        /// <param name="font">WpfFont where to measure</param>
        /// <returns>Resulting PointFloat</returns>
        public PointFloat MeasureTextPX(string text, WpfFont font)
        {
            // Returns (0, 0) when there is no engine or measuring delegate, or when
            // CheckDrawingReady fails, which also posts its warning. The engine's width and height
            // are returned unrounded.
            if (m_rd == null || m_measureString == null || !CheckDrawingReady())
                return new PointFloat(0, 0);

            ElvaRo.RenderingDefinitions.RectangleRD rRes =
                m_rd.MeasureString(text, font.ToSharedFont());
            return new PointFloat(rRes.Width, rRes.Height);
        }

        /// <summary>
        /// Measures text. Works from UI thread.
        /// </summary>
        /// <param name="text">Text to be measured</param>
        /// <param name="font">WpfFont where to measure</param>
        /// <returns>Resulting PointInt</returns>
        public PointInt MeasureText(string text, WpfFont font)
        {
            if (m_rd == null || m_measureString == null || !CheckDrawingReady())
                return new PointInt(0, 0);

            ElvaRo.RenderingDefinitions.RectangleRD rRes =
                m_rd.MeasureString(text, font.ToSharedFont());
            // The size is divided by the DPI coefficients and then truncated. For example, a width
            // of 151.5 with a coefficient of 1.5 gives 101.
            return new PointInt((int)(rRes.Width / m_fDPIXCoeff), (int)(rRes.Height / m_fDPIYCoeff));
        }



        /// <summary>
        /// Measures text. Works from UI thread.
        /// </summary>
        /// <param name="text">Text to be measured</param>
        /// <param name="font">Font where to measure</param>
        /// <returns>Resulting PointInt</returns>
        internal PointInt MeasureTextInternal(string text, ElvaRo.RenderingDefinitions.SharedFont font)
        {
            // Uses the m_measureString delegate directly, skipping CheckDrawingReady and its
            // warnings. The raw size is truncated without DPI scaling, so 80.7 x 14.2 becomes 80 x
            // 14.
            if (m_measureString == null)
                return new PointInt(0, 0);
            ElvaRo.RenderingDefinitions.RectangleRD rRes = m_measureString(text, font);
            return new PointInt((int)rRes.Width, (int)rRes.Height);
        }

        internal bool IsDesignMode()
        {
            // Returns true when called from a thread other than the control's dispatcher, as well
            // as inside a designer.
            return !Dispatcher.CheckAccess() || DesignerProperties.GetIsInDesignMode(this);
        }

        /// <summary>
        /// Prints the chart.
        /// </summary>
        /// <param name="type">Image type of the output.</param>
        /// <param name="backgroundFill">Fill background with gradient background colors.</param>
        /// <param name="graphFill">Fill graph area with gradient graph area colors.</param>
        /// <param name="doubleRasterResolution">Use x2 resolution on rasterized output.</param>
        /// <param name="footer">If not null or empty, print footer with this content.</param>
        /// <param name="header">If not null or empty, print header with this content.</param>
        /// <param name="keepAspectRatio">Adjust with and height to maintain aspect ratio.</param>
        /// <param name="margins">Custom margins. Negative values are ignored and not used.</param>
        public void Print(ImageType type,
                                    bool backgroundFill,
                                    bool graphFill,
                                    bool doubleRasterResolution,
                                    string header,
                                    string footer,
                                    bool keepAspectRatio,
                                    Thickness margins)
        {
            if (!CheckDrawingReady())
                return;


            // The stored settings are cloned so the margin changes below affect only this print
            // job, not m_pageSettings.
            PageSettings ps = null;

            if (m_pageSettings != null)
                ps =(PageSettings)m_pageSettings.Clone();
            else 
                ps=new PageSettings();

            // The Printer receives the same PageSettings object that is adjusted below and later
            // passed to prt.Print.
            Printer prt = new Printer(null, null, this, ps, new PrintDocument(), header, footer, CurrentChartUpdateType(), IsDrawTimerEnabled());
            // Attached only for this print call and detached once prt.Print returns.
            ImageDrawnOnChart += new ImageDrawnHandler(prt.RenderFinishedOnChart);


            //polish the print layout a bit
            if (0 <= margins.Bottom)
                ps.Margins.Bottom = (int)margins.Bottom;
            // Each margin is applied only when it is zero or more, and is truncated to an integer
            // in the hundredths-of-an-inch units of PageSettings margins. Thickness(-1, 20, -1,
            // -1) changes only the top margin, to 20.
            if (0 <= margins.Left)
                ps.Margins.Left = (int)margins.Left;
            if (0 <= margins.Right)
                ps.Margins.Right = (int)margins.Right;
            if (0 <= margins.Top)
                ps.Margins.Top = (int)margins.Top;


            prt.Print(type, backgroundFill, graphFill, doubleRasterResolution, header, footer, keepAspectRatio, ps);
            

            ImageDrawnOnChart -= new ImageDrawnHandler(prt.RenderFinishedOnChart);
        }

        #endregion PRINTING

        #region License

        /// <summary>
        /// The chart's string form is the LC_NAME value.
        /// </summary>
        public override string ToString()
        {
            return LC_NAME;
        }
        #endregion License



        #region Theme

        /// <summary>
        /// Setting stores the theme and tags both it and m_DynamicTheme as CustomDynamicTheme. It
        /// does not apply the theme; UpdateCustomTheme does that.
        /// </summary>
        public ThemeBasics CustomDynamicTheme
        {
            set 
            {
                m_CustomDynamicTheme = value;
                m_CustomDynamicTheme.tag = ColorTheme.CustomDynamicTheme;
                m_DynamicTheme.tag = ColorTheme.CustomDynamicTheme;
            }
            get
            {
                return m_CustomDynamicTheme;
            }
        }



        /// <summary>
        /// Applies the custom theme and sets ThemeChanged inside a BeginUpdate/EndUpdate pair, so
        /// both changes are handled in one update.
        /// </summary>
        public void UpdateCustomTheme()
        {
            BeginUpdate();
            SetTheme(ColorTheme.CustomDynamicTheme);
            ThemeChanged = ColorTheme.CustomDynamicTheme;
            EndUpdate();
        }


        /// <summary>
        /// Each built-in theme getter returns a new object from GetTheme. Assigning its properties
        /// does not change the stored theme's properties.
        /// </summary>
        public ThemeBasics GetThemeMagma()
        {
            return GetTheme(RedMagmaTheme);
        }

        public ThemeBasics GetThemeTurquoiseHexagon()
        {
            return GetTheme(TurquoiseHexagon);

        }

        public ThemeBasics GetThemeAuroras()
        {
            return GetTheme(Auroras);

        }
        public ThemeBasics GetThemePaper()
        {
            return GetTheme(Paper);
        }

        public ThemeBasics GetThemeRedCarbon()
        {
            return GetTheme(RedCarbon);
        }
        public ThemeBasics GetThemeBrushedMetal()
        {
            return GetTheme(BrushedMetal);
        }

        public ThemeBasics GetThemeWorldCyberSpace()
        {
            return GetTheme(WorldCyberSpace);

        }




        /// <summary>
        /// Builds a new ThemeBasics member by member from the source. The palette and the 3D wall
        /// colors are rebuilt into new objects through Getpalette and GetWallColors, while every
        /// other member is assigned as it is. A member not listed here keeps its default on the
        /// copy.
        /// </summary>
        internal ThemeBasics GetTheme(ThemeBasics basics)
        {
            return new ThemeBasics()
            {
                AnnotationBorderColor = basics.AnnotationBorderColor,
                AnnotationTextColor = basics.AnnotationTextColor,
                AlphaLevel = basics.AlphaLevel,
                AxisLabelColor = basics.AxisLabelColor,
                AxisColor = basics.AxisColor,
                GridColor = basics.GridColor,
                BorderColor = basics.BorderColor,
                AxisTitleColor = basics.AxisTitleColor,
                BackgroundColor = basics.BackgroundColor,
                BackgroundGradientColor = basics.BackgroundGradientColor,
                ChartTitleColor = basics.ChartTitleColor,
                ColorSaturation = basics.ColorSaturation,
                ColorStrength = basics.ColorStrength,
                DataCursorResultTableTextColor = basics.DataCursorResultTableTextColor,
                ColorToGradient = basics.ColorToGradient,
                CustomDynamicBackgroundImage = basics.CustomDynamicBackgroundImage,
                CustomPalette = Getpalette(basics.CustomPalette),
                DynamicBackgroundFillStyle = basics.DynamicBackgroundFillStyle,
                DynamicBackgroundImage = basics.DynamicBackgroundImage,
                DynamicBackgroundLayout = basics.DynamicBackgroundLayout,
                ForceLabelsWhite = basics.ForceLabelsWhite,
                GradientStrength = basics.GradientStrength,
                LegendFillColor = basics.LegendFillColor,
                LegendFillGradientColor = basics.LegendFillGradientColor,
                LegendTextColor = basics.LegendTextColor,
                MarkerSingleColor = basics.MarkerSingleColor,
                MasterHueDeg = basics.MasterHueDeg,
                MultiColorAxis = basics.MultiColorAxis,
                MultiColorSeries = basics.MultiColorSeries,
                ScrollBarBackgroundFillColor = basics.ScrollBarBackgroundFillColor,
                ScrollBarFrontFillColor = basics.ScrollBarFrontFillColor,
                SectorSingleColor = basics.SectorSingleColor,
                SliceHueStep = basics.SliceHueStep,
                ZoomRectcolor = basics.ZoomRectcolor,
                View3DWallsColoring = GetWallColors(basics.View3DWallsColoring),

            };
        }

        /// <summary>
        /// New Wall3DColors holding the source's seven lighting and grid-strip values.
        /// </summary>
        internal Wall3DColors GetWallColors(Wall3DColors w3d)
        {
            return new Wall3DColors()
            {
                Ambient = w3d.Ambient,
                Diffuse = w3d.Diffuse,
                Emissive = w3d.Emissive,
                GridStrip1 = w3d.GridStrip1,
                GridStrip2 = w3d.GridStrip2,
                Specular = w3d.Specular,
                SpecularPower = w3d.SpecularPower
            };
        }

        /// <summary>
        /// The new palette's step list is cleared first, so it holds exactly the source's steps,
        /// converted through GetStep in the same order. Only the minimum value and the steps are
        /// carried over, and an empty source gives an empty list.
        /// </summary>
        internal ValueRangePalette Getpalette(ValueRangePalette palette)
        {
            ValueRangePalette valueRangePalette = new ValueRangePalette();

            valueRangePalette.m_listSteps.Clear();
            valueRangePalette.m_dMinValue = palette.m_dMinValue;

            for (int i = 0; i < palette.m_listSteps.Count; i++)
            {
                valueRangePalette.m_listSteps.Add(GetStep(palette.m_listSteps[i]));
            }

            return valueRangePalette;
        }
        #endregion


    }
}

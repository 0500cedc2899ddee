// Out of the build: LightningChartRenderer.cs's OnRE_IEMessage, moved here verbatim, and the
// first-commit body of InitializeChart, replaced in the build by 016's Construct (method-level join; it is written on members
// declared nowhere: m_tmrBackGroundUpdater, RenderScheduler, JobBridge, TemporaryLockingImmutableDictionary...), and
// UpdateDataBoundaries (016 UpdateEngineDelegates, written on m_dataBoundaries/DataBoundaries/DeviceSize, declared nowhere): its two
// callers in EnableOrDisableGDI (016 CheckGDIEngine) call the declared twin setFontMeasurer(null) (LightningChart.Node.cs). The rest:
// Nothing calls or subscribes it, and it switches on IApplicationMessage / RenderingEngineBase.EngineMessageType,
// which no part declares; the engine-message path of 016 (LanneRen.cs m_rd_OnEngineMessage) has no 018 hook.
namespace ElvaRo.WPF.ChartingMVVM
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    using ElvaRo.Licensing;
    using ElvaRo.RenderingEngine;
    using ElvaRo.RenderingEngine.RenderingEngineBase;
    using ElvaRo.WPF.ChartingMVVM;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.Titles;
    using ElvaRo.WPF.ChartingMVVM.Views;
    using ElvaRo.WPF.ChartingMVVM.Views.View3D;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Collections.Generic;
    using Microsoft.Win32;
    using System.Timers;

    using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;
    using System.Net;
    using System.IO;
    using System.Linq;
    using ViewBase = ElvaRo.WPF.ChartingMVVM.Views.ViewBase;


    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Set data boundaries for GDI.
        /// </summary>
        /// <param name="drawingWindow">Optionally set data boundaries for GDI.</param>
        private void UpdateDataBoundaries(IRenderingEngine drawingWindow = null)
        {
            // If no window is passed, the active engine's device size is used. If neither is
            // available, the boundaries are cleared to null.
            if (drawingWindow == null && m_rd != null)
            {
                m_dataBoundaries = new LightningChart.DataBoundaries(m_rd.DeviceSize);
            }
            else if (drawingWindow != null)
            {
                m_dataBoundaries = new LightningChart.DataBoundaries(drawingWindow.DeviceSize);
            }
            else
            {
                m_dataBoundaries = null;
            }
        }

        /// <summary>
        /// Initialize the chart.
        /// </summary>
        /// <param name="settings">Rendering settings.</param>
        private void InitializeChart(RenderingSettings settings)
        {
            CustomWeakEventManager.AddListener(this);
            Background = new SolidColorBrush(Colors.Transparent);
            bUseExtraDPIcorrection = DpiHelper.WantToUse();
            // True only for OS version 5.1 or 5.2.
            bIsXpOld = Environment.OSVersion.Version.Major == 5 && (Environment.OSVersion.Version.Minor == 1 || Environment.OSVersion.Version.Minor == 2);

            // The instance keeps the counter value from before the increment, and the engine is
            // started with the incremented value. For example, with the counter at 3, the instance
            // stores 3 and the engine gets 4.
            m_iLicenseServerId = s_iLicenseServerId;
            SetTotalChartCount(++s_iLicenseServerId, false);

            s_iChartInstanceCount++;

            m_CustomDynamicTheme = new LightningChart.ThemeBasics();
            m_DynamicTheme = new LightningChart.ThemeBasics();

            CreateRenderOptions(settings);
            Options = new ChartOptions();
            this.InitializeComponent();
            if (settings != null && settings.ChartMessageDelegate != null)
            {
                this.ChartMessage += settings.ChartMessageDelegate;
            }
            CreateTimer(ref m_tmrBackGroundUpdater, this.OnTick, 500);
            HorizontalScrollBars = new HorizontalScrollBarCollection();
            VerticalScrollBars = new VerticalScrollBarCollection();
            SystemEvents.SessionSwitch += this.OnSessionSwitch;

            m_effectStopWatch = new System.Diagnostics.Stopwatch();
            m_effectStopWatch.Start();
            // Concurrency starts at the processor count and is lowered only by a positive, smaller
            // configured limit. For example, 16 cores with a limit of 4 gives 4. A limit of 0
            // keeps 16.
            m_iConcurrencyLimitForViewXY = Environment.ProcessorCount;
            int concurrencyMax = GetConcurrencyLimit();
            if (concurrencyMax > 0 && concurrencyMax < m_iConcurrencyLimitForViewXY)
            {
                m_iConcurrencyLimitForViewXY = concurrencyMax;
            }
            InvalidateTitleLayout();
              
            // The background is created before the device clear colour is read.
            if (bSetDefaultProperties)
            {
                SetDefaultProperties8();
            }
            m_iColorRenderDeviceClear = DefaultColors.Background.argb();

            m_DefaultSeriesFillStyle = new Fill(null);

            // The views must exist before SetActiveView. Without default properties, the view
            // fields may be null and the active view is assigned null.
            if (bSetDefaultProperties)
            {
                SetDefaultProperties();
                SetDefaultProperties2();
                SetDefaultProperties3();
                SetDefaultProperties4();
                SetDefaultProperties5();
            }
            SetActiveView(m_chartType);

            // The minimum size is the XY view margins converted from pixels to DIPs, so the
            // control cannot shrink below its margins.
            if (m_viewXY != null)
            {
                this.MinWidth = DpiHelper.PxToDip(m_viewXY.m_iMarginLeft + m_viewXY.m_iMarginRight, true);
                this.MinHeight = DpiHelper.PxToDip(m_viewXY.m_iMarginTop + m_viewXY.m_iMarginBottom, false);
            }
            if (bSetDefaultProperties)
            {
                SetDefaultPropertiesTitle();
            }
            this.Loaded += this.OnChartLoaded;
            SetDefaultProperties6();

            m_deviceActionHandler = new LightningChart.DeviceActionHandler(HandleDeviceAction);
            m_renderActionHandler = new LightningChart.RenderActionHandler(OnResizeInternal);

            // Both styles are forced to solid, whether they were created here or existed already.
            if (m_fillSolidStyle == null)
            {
                m_fillSolidStyle = new Fill(null);
            }
            m_fillSolidStyle.m_enumGradientFillType = GradientFill.Solid;
            if (m_TitleStyle == null)
            {
                m_TitleStyle = new Fill(null);
            }
            m_TitleStyle.m_enumGradientFillType = GradientFill.Solid;

            MouseEnter += this.OnMouseEnter;
            MouseLeave += this.OnMouseLeave;
            this.Initialized += this.OnLVCheckerTick;

            // Enable mouse wheel event handler
            MouseWheel += this.OnMouseWheel;

            KeyDown += onKeyDown;
            KeyUp += OnKeyUp;

            IsManipulationEnabled = true;
            ManipulationInertiaStarting += this.OnManipulationInertiaStarting;
            // Falls back to a 10 ms resize interval when no render options exist.
            CreateTimer(ref m_dispatcherTimerFinalRender, this.OnTickFinalRender, m_renderOptions != null ? m_renderOptions.m_iUpdateOnResizeTimeInterval : 10);

            m_renderScheduler = new RenderScheduler();
            // The state is written under the same lock that BeginUpdateChange and EndUpdateChange
            // use.
            lock (m_renderingStateLock)
            {
                m_renderingState = RenderingState.DrawingEnabled;
            }

            this.PreviewKeyDown += OnChartKeyUp;
            this.PreviewLostKeyboardFocus += this.OnKeyboardFocusChanging;
            this.PreviewKeyUp += this.OnChartKeyDown;
            UpdateHintText();
            CreateTimer(ref m_scalingTimer, this.OnScalingTimer, 35);
            m_listJobs = new List<JobBridge>();
            m_jobDependencies = new Dictionary<int, List<int>>();
            m_jobLocks = new TemporaryLockingImmutableDictionary(2 );
        }

        /// <summary>
        /// Maps a render-engine message to a chart message. Unknown types are reported as Warning
        /// with type EngineMessage. The message is always reported before any special action runs.
        /// </summary>
        internal void OnRE_IEMessage(IApplicationMessage appMessage)
        {
            MessageSeverity _msgSeverity = MessageSeverity.Information;
            MessageType _msgType = MessageType.Unknown;
            switch (appMessage.m_messageType)
            {
                case RenderingEngine.RenderingEngineBase.EngineMessageType.RenderDeviceIsLost:
                    _msgSeverity = MessageSeverity.Warning;
                    _msgType = MessageType.RenderDeviceIsLost;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.RenderInvalidCall:
                    _msgSeverity = MessageSeverity.Warning;
                    _msgType = MessageType.RenderInvalidCall;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.TextureCreateError:
                    _msgSeverity = MessageSeverity.RecoverableError;
                    _msgType = MessageType.TextureCreateError;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.PerformanceWarning:
                    _msgSeverity = MessageSeverity.Warning;
                    _msgType = MessageType.PerformanceWarning;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.FrontBufferAvailable:
                    _msgSeverity = MessageSeverity.Information;
                    _msgType = MessageType.FrontBufferAvailable;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.FrontBufferNotAvailable:
                    _msgSeverity = MessageSeverity.Information;
                    _msgType = MessageType.FrontBufferNotAvailable;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.SharpDXBufferCreationError:
                    _msgSeverity = MessageSeverity.RecoverableError;
                    _msgType = MessageType.SharpDXBufferCreationError;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.RequirementsNotMet:
                    _msgSeverity = MessageSeverity.Warning;
                    _msgType = MessageType.RequirementsNotMet;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.ResourceHandlingError:
                    _msgSeverity = MessageSeverity.RecoverableError;
                    _msgType = MessageType.ResourceHandlingError;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.ImagePresentationTimeout:
                    _msgSeverity = MessageSeverity.RecoverableError;
                    _msgType = MessageType.ImagePresentationTimeout;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.RenderingDeviceBlacklisted:
                    _msgSeverity = MessageSeverity.Warning;
                    _msgType = MessageType.RenderingDeviceBlacklisted;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.RenderDeviceCreateFailed:
                    _msgSeverity = MessageSeverity.Warning;
                    _msgType = MessageType.RenderDeviceCreateFailed;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.ShaderLoadingFailed:
                    _msgSeverity = MessageSeverity.Information;
                    _msgType = MessageType.ShaderLoadingFailed;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.MemoryAllocationError:
                    _msgSeverity = MessageSeverity.RecoverableError;
                    _msgType = MessageType.MemoryAllocationError;
                    break;
                case RenderingEngine.RenderingEngineBase.EngineMessageType.InvalidSaveFileFormat:
                    _msgSeverity = MessageSeverity.Information;
                    _msgType = MessageType.InvalidSaveFileFormat;
                    break;
                default:
                    _msgSeverity = MessageSeverity.Warning;
                    _msgType = MessageType.EngineMessage;
                    break;
            } // end of switch
            HandleChartMessage(_msgSeverity, _msgType, appMessage.m_strMessage, appMessage.m_strStringParameter, "", false, null);

            // some special actions that needs to be done
            if (appMessage.m_messageType == RenderingEngine.RenderingEngineBase.EngineMessageType.FrontBufferAvailable)
            {
                ResetRenderTimer();
                // The display state changes only if the engine confirms the front buffer is
                // available now. The visual is invalidated either way.
                if (m_rd.IsReadyForDrawing())
                {
                    m_deviceState = DisplayState.DisplayFrontBufferReady;
                }
                InvalidateVisual();
            }
            else if (appMessage.m_messageType == RenderingEngine.RenderingEngineBase.EngineMessageType.FrontBufferNotAvailable)
            {
                if (!m_rd.IsReadyForDrawing())
                {
                    m_deviceState = DisplayState.DisplayStopped;
                    m_tmrBackGroundUpdater?.Stop();
                }
                InvalidateVisual();

            }
            else if (appMessage.m_messageType == RenderingEngine.RenderingEngineBase.EngineMessageType.MultisamplingQualityLevels)
            {
                InvalidateVisual();
            }
            else if (appMessage.m_messageType != RenderingEngine.RenderingEngineBase.EngineMessageType.ImagePresentationTimeout &&
                     appMessage.m_messageType != RenderingEngine.RenderingEngineBase.EngineMessageType.ShaderLoadingFailed)
            {
                RestartRendering();
            }
        }
    }
}

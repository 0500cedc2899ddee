using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;

#pragma warning disable 618

namespace ElvaRo.WPF.ChartingMVVM
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

    /// <summary>
    /// Used in Exception Reporting.
    /// Contains exception related information and snapshot of used system and chart state.
    /// </summary>
    public struct ExceptionInfo
    {
        /// <summary>
        /// If Datagathering is successful
        /// </summary>
        public bool DataGatheringSuccessful;

        /// <summary>
        /// ChartMessageInfo object containing error information.
        /// </summary>
        public ChartMessageInfo ChartMessageInfo;

        /// <summary>
        /// SystemInfo object containing environment specific information.
        /// </summary>
        public SystemInfo SystemInfo;

        /// <summary>
        /// ChartInfo object containing snapshot of state of LightningChart that throws exception.
        /// </summary>
        public ChartInfo ChartInfo;

        /// <summary>
        /// Creates string from errorInfo structure.
        /// </summary>
        /// <returns>A string containing all properties of errorInfo structures properties strung together - in a human readable form.</returns>
        public override string ToString()
        {
            // The message section comes first, then system, then chart. Each part's ToString
            // starts with a newline, so the sections come out on separate lines.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(ChartMessageInfo.ToString());
            sb.Append(SystemInfo.ToString());
            sb.Append(ChartInfo.ToString());
            return sb.ToString();
        }
    }

    /// <summary>
    /// Information about a message (Warning, Error or Debug) arised in LightningChart. Included in the Message Event Argument. 
    /// </summary>
    public struct ChartMessageInfo
    {
        /// <summary>
        /// MessageSeverity - integer value specifying the message's severity. Higher number means more severe error. 
        /// </summary>
        public MessageSeverity MessageSeverity;

        /// <summary>
        /// MessageType - the type of message. See included MessageType enumeration.
        /// </summary>
        public MessageType MessageType;

        /// <summary>
        /// Additional details in string, typically presents the running method.
        /// </summary>
        public string Details;

        /// <summary>
        /// TimeStamp - Time when the error occurred.
        /// </summary>
        public DateTime TimeStamp;

        /// <summary>
        /// Chart - the LightningChart instance that the exception has occurred on.
        /// </summary>
        public LightningChart Chart;

        /// <summary>
        /// Source - object reference of the object in the chart that throwed an error.
        /// </summary>
        public Object Source;

        /// <summary>
        /// Friendly desctiption of the message.
        /// </summary>
        public string Description;

        /// <summary>
        /// .NET stack trace at the exception
        /// </summary>
        public string StackTrace;

        /// <summary>
        /// .NET exception (if known).
        /// </summary>
        public System.Exception InternalError;

        /// <summary>
        /// Creates a string presentation of the object for informational purposes.
        /// </summary>
        /// <returns>This object's properties as a string.</returns>
        public override string ToString()
        {
            // Lists the struct's public properties and fields under the message heading.
            return ChartTools.GetAllProperties(Environment.NewLine + "Message: {0}", this);
        }
    }

    /// <summary>
    /// System Information structure, used when throwing exception in order to produce informative 
    /// exception report.
    /// </summary>
    public struct SystemInfo
    {
        #region Private properties
        private string m_availableRam;
        private string m_usedRam;
        private string m_netFrameworkVersion;
        private float m_Gen0HeapSize;
        private float m_Gen1HeapSize;
        private float m_Gen2HeapSize;
        private float m_FinalizationSurvivors;
        private OperatingSystem m_OS;
        private System.Globalization.CultureInfo m_cultureInfo;
        #endregion

        #region Public accessors
        /// <summary>
        /// Available RAM.
        /// </summary>
        public string AvailableRam
        {
            get { return m_availableRam; }
        }

        /// <summary>
        /// Used RAM.
        /// </summary>
        public string UsedRam {
            get { return m_usedRam; }
        }
        
        /// <summary>
        /// Generation 0 heap size.
        /// </summary>
        public float Gen0HeapSize {
            get { return m_Gen0HeapSize; }
        }

        /// <summary>
        /// Generation 1 heap size.
        /// </summary>
        public float Gen1HeapSize {
            get { return m_Gen1HeapSize; }
        }

        /// <summary>
        /// Generation 2 heap size.
        /// </summary>
        public float Gen2HeapSize {
            get { return m_Gen2HeapSize; }
        } 

        /// <summary>
        /// Number of finalization survivors.
        /// </summary>
        public float FinalizationSurvivors {
            get { return m_FinalizationSurvivors; }
        }

        /// <summary>
        /// OS Version.
        /// </summary>
        public OperatingSystem OS {
            get { return m_OS; }
        }
        
        /// <summary>
        /// Is this 64 bit?
        /// </summary>
        public bool Is64bit {
            // Reads the operating system's bitness live on every call rather than from gathered
            // state. It reports the OS, not the process.
            get { return System.Environment.Is64BitOperatingSystem; }
        }

        /// <summary>
        /// Current culture information.
        /// </summary>
        public System.Globalization.CultureInfo CultureInfo
        {
            get { return m_cultureInfo; }
        }

        /// <summary>
        /// .NET Framework version: "4.0", etc.
        /// </summary>
        public string NetFrameworkVersion {
            get { return m_netFrameworkVersion; }
        }
        #endregion

        /// <summary>
        /// Gather runtime info about system and environment.
        /// </summary>
        /// <param name="gatherGCStats">Compute GC stats?</param>
        public void GatherSystemInfo(bool gatherGCStats)
        {
            // GC counters are gathered first and only on request. If they are never gathered, the
            // GC fields keep their default of 0, not NaN.
            if(gatherGCStats) GatherGCStats();

            // Each item is gathered in its own try block so that one failing source does not stop
            // the rest. A failure stores a placeholder text or null instead.
            try
            {
                // Performance counters can throw when the category is missing or access is denied.
                // That is why this is guarded.
                PerformanceCounter ramCounter = new PerformanceCounter("Memory", "Available MBytes");
                m_availableRam = ramCounter.NextValue().ToString() + " MBytes";
            } 
            catch
            {
                m_availableRam = "Unavailable (error in performance counter).";
            }

            try
            {
                // The working set is converted from bytes to MB. For example, 104857600 bytes /
                // 1024 / 1024 = 100 " MBytes".
                m_usedRam = System.Diagnostics.Process.GetCurrentProcess().WorkingSet64 / 1024.0f / 1024.0f + " MBytes";
            }
            catch
            {
                m_availableRam = "Unavailable (error in performance counter).";
            }
            
            try
            {
                m_cultureInfo = System.Globalization.CultureInfo.CurrentCulture;
            }
            catch
            {
                m_cultureInfo = null;
            }

            try
            {
                m_OS = Environment.OSVersion;
            }
            catch
            {
                m_OS = null;
            }
            
            try
            {
                // ImageRuntimeVersion is the CLR version string the assembly was built against,
                // for example "v4.0.30319". It is not the installed framework version.
                m_netFrameworkVersion = System.Reflection.Assembly.GetExecutingAssembly().ImageRuntimeVersion;
            }
            catch
            {
                m_netFrameworkVersion = "Unavailable (error info).";
            }
        }

        /// <summary>
        /// Gather runtime statistics about GC.
        /// </summary>
        public void GatherGCStats()
        {
            try
            {
                // The instance is looked up by process name. When several processes share the same
                // name, the counter may refer to another instance.
                PerformanceCounter ramCounter = new PerformanceCounter(".NET CLR Memory", "Gen 0 heap size", System.Diagnostics.Process.GetCurrentProcess().ProcessName);
                m_Gen0HeapSize = ramCounter.NextValue();
            }
            catch
            {
                m_Gen0HeapSize = float.NaN;
            }

            try
            {
                PerformanceCounter ramCounter = new PerformanceCounter(".NET CLR Memory", "Gen 1 heap size", System.Diagnostics.Process.GetCurrentProcess().ProcessName);
                m_Gen1HeapSize = ramCounter.NextValue();
            }
            catch
            {
                m_Gen1HeapSize = float.NaN;
            }
            
            try
            {
                PerformanceCounter ramCounter = new PerformanceCounter(".NET CLR Memory", "Gen 2 heap size", System.Diagnostics.Process.GetCurrentProcess().ProcessName);
                m_Gen2HeapSize = ramCounter.NextValue();
            }
            catch
            {
                m_Gen2HeapSize = float.NaN;
            }
            
            try
            {
                PerformanceCounter ramCounter = new PerformanceCounter(".NET CLR Memory", "Finalization Survivors", System.Diagnostics.Process.GetCurrentProcess().ProcessName);
                m_FinalizationSurvivors = ramCounter.NextValue();
            }
            catch
            {
                m_FinalizationSurvivors = float.NaN;
            }
            
        }
        /// <summary>
        /// Format SystemInfo as string.
        /// </summary>
        /// <returns>String presentation of the object.</returns>
        public override string ToString()
        {
            return ChartTools.GetAllProperties(Environment.NewLine + "SystemInfo: {0}",this);
        }


    }

    /// <summary>
    /// ChartInfo structure: chart-specific properties used in exception reporting.
    /// </summary>
    public struct ChartInfo
    {
        #region Private properties

        /// <summary>
        /// The counters come from static totals shared by all charts in the process. The per-chart
        /// fields are filled only when a chart is passed in.
        /// </summary>
        private int m_chartCounter;
        private int m_chartAliveCounter;
        private int m_chartDisposedCounter;
        private int m_chartLeakCounter;
        private int m_chartId;
        private int m_chartLisenceStatus;
        private double m_actualWidth;
        private double m_actualHeight;
        private string m_version;
        private string m_nagText;
        private bool m_lastErrorHandled;
        private bool m_throwChartErrorsEnabled;
        private bool m_pixelAlignmentOffsetIsFinal;
        private bool m_isPixelAlignmentOn;
        private bool m_isPixelAlignmentOK;
        private bool m_deploymentKeyChanged;
        private bool m_debuggerAttached;
        private bool m_isDPIAware;
        private PointDouble m_chartScreenPosition;
        private PointFloat m_pixelAlignmentOffset;
        private ElvaRo.WPF.ChartingMVVM.Views.RenderOptionsCommon m_globalRenderOptions;
        private RenderDeviceInfo m_chartRenderDeviceInfo;
        private List<EngineInitResult> m_lastEngineInitResults;
        private ActiveView m_chartType;
        #endregion
        #region Public accessors

        /// <summary>
        /// How many LightningChart instances have been created within this session (so far).
        /// </summary>
        public int CreatedCount
        {
            get { return m_chartCounter; }
        }
        /// <summary>
        /// How many disposed LightningChart instances have been created within this session (so far).
        /// </summary>
        public int DisposedCount
        {
            get { return m_chartDisposedCounter; }
        }

        /// <summary>
        /// How many alive (undisposed) LightningChart instance have been created within this session (so far).
        /// </summary>
        public int AliveCount
        {
            get { return m_chartAliveCounter; }
        }

        /// <summary>
        /// How many undisposed LightningChart instance have been created within this session (so far).
        /// </summary>
        public int UndisposedCount
        {
            // Created minus alive minus disposed. For example, 10 created, 3 alive and 6 disposed
            // gives 1.
            get { return m_chartCounter - m_chartAliveCounter - m_chartDisposedCounter; }
        }

        /// <summary>
        /// Id of the instance.
        /// </summary>
        public int Id
        {
            get { return m_chartId; }
        }
        /// <summary>
        /// License status.
        /// </summary>
        public int LicenseStatus
        {
            get { return m_chartLisenceStatus; }
        }

        /// <summary>
        /// LightningChart internal version number.
        /// </summary>
        public string Version
        {
            get { return m_version; }
        }

        /// <summary>
        /// Advertizing text on trial version.
        /// </summary>
        public string NagText
        {
            get { return m_nagText; }
        }

        /// <summary>
        /// If error has been handled and displayed.
        /// </summary>
        public bool LastErrorHandled
        {
            get { return m_lastErrorHandled; }
        }

        /// <summary>
        /// If exceptions are enabled.
        /// </summary>
        public bool ThrowChartErrorsEnabled
        {
            get { return m_throwChartErrorsEnabled; }
        }

        /// <summary>
        /// Has current chart changed the deployment key?
        /// </summary>
        public bool DeploymentKeyChanged
        {
            get { return m_deploymentKeyChanged; }
        }

        /// <summary>
        /// is debugger attached to current process?
        /// </summary>
        public bool DebuggerAttached
        {
            get { return m_debuggerAttached; }
        }

        /// <summary>
        /// Is process DPI-aware? False if chart is embedded in a DPI-unaware WinForms application.
        /// </summary>
        public bool IsDPIAware
        {
            get { return m_isDPIAware; }
        }

        /// <summary>
        /// Global LightningChart rendering options.
        /// </summary>
        public ElvaRo.WPF.ChartingMVVM.Views.RenderOptionsCommon RenderOptions
        {
            get { return m_globalRenderOptions; }
        }

        /// <summary>
        /// LightningChart RenderDeviceInfo structure.
        /// </summary>
        public RenderDeviceInfo RenderDevice
        {
            get { return m_chartRenderDeviceInfo; }
        }

        /// <summary>
        /// List of RenderingEngine initialization results.
        /// </summary>
        public List<EngineInitResult> EngineInitResults
        {
            get { return m_lastEngineInitResults; }
        }

        /// <summary>
        /// Is pixel alignment offset final?
        /// </summary>
        public bool PixelAlignmentOffsetIsFinal
        {
            get { return m_pixelAlignmentOffsetIsFinal; }
        }

        /// <summary>
        /// PixelAlignmentOffset - offset to ideal 0.5px position.
        /// </summary>
        public PointFloat PixelAlignmentOffset
        {
            get { return m_pixelAlignmentOffset; }
        }

        /// <summary>
        /// Is pixelAlignment ON?
        /// </summary>
        public bool IsPixelAlignmentOn
        {
            get { return m_isPixelAlignmentOn; }
        }

        /// <summary>
        /// Is pixelAlignment OK?
        /// </summary>
        public bool IsPixelAlignmentOK
        {
            get { return m_isPixelAlignmentOK; }
        }

        /// <summary>
        /// Current chart Position on screen.
        /// </summary>
        public PointDouble ChartScreenPosition
        {
            get { return m_chartScreenPosition; }
        }
        /// <summary>
        /// Current chart width.
        /// </summary>
        public double ChartWidth
        {
            get { return m_actualWidth; }
        }

        /// <summary>
        /// Current chart height.
        /// </summary>
        public double ChartHeight
        {
            get { return m_actualHeight; }
        }

        /// <summary>
        /// Chart type. High performance vs normal compatibility mode.
        /// </summary>
        public ActiveView ActiveView
        {
            get { return m_chartType; }
        }

        #endregion

        /// <summary>
        /// Gather runtime chart state information for exception reporting.
        /// </summary>
        /// <param name="chart">Chart</param>
        public void GatherChartInfo(LightningChart chart)
        {
            m_chartCounter = LightningChart.GetCreatedChartCount();
            m_chartAliveCounter = LightningChart.GetTotalChartCount();
            m_chartDisposedCounter = LightningChart.GetDisposedChartCount();
            // Stored with the same arithmetic as UndisposedCount, but this field is not exposed by
            // any accessor.
            m_chartLeakCounter = CreatedCount - AliveCount - DisposedCount;
            m_debuggerAttached = System.Diagnostics.Debugger.IsAttached;
            m_isDPIAware = DpiHelper.CheckIsProcessDPIAware();
            m_deploymentKeyChanged = LightningChart.HasDeploymentKeyNeverChanged();
            // With a null chart, only the process-wide fields are filled. The rest keep their
            // default values.
            if(chart != null)
            {
                m_chartId = chart.m_id;
                // The second version output is discarded.
                chart.GetVersion(out m_version, out string _);
                m_chartLisenceStatus = chart.GetLicenseStatus();
                m_nagText = chart.GetReasonToHideChart();
                // If getting the device info throws, a record marked as not created is stored so
                // the report can still be built.
                try
                {
                    m_chartRenderDeviceInfo = chart.GetRenderDeviceInfo();
                }
                catch
                {
                    m_chartRenderDeviceInfo = new RenderDeviceInfo() { Created = false };
                }
                m_lastEngineInitResults = chart.GetLastEngineInitResults();
                m_globalRenderOptions = chart.m_renderOptions;
                m_lastErrorHandled = chart.GetLastErrorHandled();
                m_throwChartErrorsEnabled = chart.m_chartOptions.ThrowChartExceptions;
                m_chartType = chart.m_chartType;
                m_actualWidth = chart.ActualWidth;
                m_actualHeight = chart.ActualHeight;
                // Maps the chart origin (0,0) to screen coordinates to record where the chart sits
                // on screen.
                PointFloatXY p = chart.TranslateToScreenPoint(new PointFloatXY(0, 0));
                m_chartScreenPosition = new PointDouble(p.X, p.Y);
                m_isPixelAlignmentOn = chart.IsOutsideDirectXViews();
                m_isPixelAlignmentOK = chart.IsPixelAlignmentOK();
                m_pixelAlignmentOffsetIsFinal = chart.Are3DCalculationsDisabled();
                m_pixelAlignmentOffset = chart.PixelAlignmentOffset();
            }
        }

        /// <summary>
        /// Format LightningChart instance state info into human readable string. 
        /// </summary>
        /// <returns>Format into string and return that string.</returns>
        public override string ToString()
        {
            return ChartTools.GetAllProperties(Environment.NewLine + "ChartInfo: {0}",this);
        }
    }

    /// <summary>
    /// Buttonstate structure.
    /// </summary>
    public struct ButtonState
    {
        /// <summary>
        /// Button.
        /// </summary>
        public UserInteractiveDeviceButton Button;

        /// <summary>
        /// Current button state.
        /// </summary>
        public UserInteractiveDeviceButtonState State;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="button">Button.</param>
        /// <param name="state">State.</param>
        public ButtonState(UserInteractiveDeviceButton button, UserInteractiveDeviceButtonState state)
        {
            this.Button = button;
            this.State = state;
        }

        /// <summary>
        /// Human readable string version.
        /// </summary>
        /// <returns>String version.</returns>
        public override string ToString()
        {
            // None is a sentinel value, and the state is not printed for it.
            if(this.Button == UserInteractiveDeviceButton.None)
            {
                return string.Format("No active pointer");
            }
            else
            {
                return string.Format("Button: {0} State: {1}", this.Button, this.State);
            }
        }
    }

    /// <summary>
    /// LightningChart Mouse Event Argument definition.
    /// </summary>
    public class UserInteractiveDeviceEventArgs
    {
        /// <summary>
        /// Current buttons state.
        /// </summary>
        public readonly ButtonState ButtonsState;

        /// <summary>
        /// Mouse Position.
        /// </summary>
        public readonly CoordXY Position;

        /// <summary>
        /// Mouse Wheel Delta value.
        /// </summary>
        public readonly double Delta;

        /// <summary>
        /// Mouse Event Type. Advanced use only.
        /// </summary>
        public readonly UserInteractiveDeviceEventType EventType;

        /// <summary>
        /// The Id of the pointer involved in the event. 0 if deprecated style event.
        /// </summary>
        public readonly uint PointerId;

        private bool _Handled;

        /// <summary>
        /// Set only when the event comes from a WPF mouse event. Through Handled, it lets a handled
        /// flag reach WPF routing.
        /// </summary>
        internal MouseEventArgs mouseEventArgs;

        /// <summary>
        /// Has mouse event been handled by a chart view.
        /// </summary>
        public bool Handled
        {
            get
            {
                return _Handled;
            }
            // Setting Handled also sets it on the wrapped WPF event, when there is one. That stops
            // further WPF routing of the event.
            set
            {
                _Handled = value;
                if(mouseEventArgs != null)
                {
                    mouseEventArgs.Handled = _Handled;
                }
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="buttonsState">Current buttons state.</param>
        /// <param name="position">Position of event.</param>
        /// <param name="delta">Mouse wheel delta.</param>
        /// <param name="handled">Mouse event handled already?</param>
        /// <param name="eventType">Event type.</param>
        /// <param name="pointerId">Pointer id if applicable</param>
        public UserInteractiveDeviceEventArgs(ButtonState buttonsState, CoordXY position, double delta, UserInteractiveDeviceEventType eventType, uint pointerId, bool handled = false)
        {
            this.ButtonsState = buttonsState;
            this.Position = position;
            this.Delta = delta;
            // Goes through the property, but mouseEventArgs is still null at this point, so
            // nothing is forwarded yet.
            this.Handled = handled;
            this.EventType = eventType;
            this.PointerId = pointerId;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="button">Button.</param>
        /// <param name="state">Button state.</param>
        /// <param name="point">Position of event.</param>
        /// <param name="delta">Mouse wheel delta.</param>
        /// <param name="eventType">Event type.</param>
        public UserInteractiveDeviceEventArgs(ElvaRo.WPF.ChartingMVVM.UserInteractiveDeviceButton button, ElvaRo.WPF.ChartingMVVM.UserInteractiveDeviceButtonState state, CoordXY point, int delta, ElvaRo.WPF.ChartingMVVM.UserInteractiveDeviceEventType eventType)
        {
            // This older overload leaves PointerId at 0 and Handled at false.
            this.ButtonsState = new ButtonState(button, state);
            this.Position = point;
            this.Delta = delta;
            this.EventType = eventType;
        }

        /// <summary>
        /// Returns true if specified button has just been pressed.
        /// </summary>
        /// <param name="button">Button to check.</param>
        /// <returns>True if pressed, false otherwise.</returns>
        public bool IsButtonPressed(UserInteractiveDeviceButton button)
        {
            // Button is treated as flags. Every bit of the requested button must be set, and the
            // state must be Pressed.
            return ((ButtonsState.Button & button) == button) && (ButtonsState.State == UserInteractiveDeviceButtonState.Pressed);
        }

        /// <summary>
        /// Returns true if specified button has just been released.
        /// </summary>
        /// <param name="button">Button to check.</param>
        /// <returns>True if pressed, false otherwise.</returns>
        public bool IsButtonReleased(UserInteractiveDeviceButton button)
        {
            return ((ButtonsState.Button & button) == button) && (ButtonsState.State == UserInteractiveDeviceButtonState.Released);
        }

        internal bool IsStateDown()
        {
            return ButtonsState.State == UserInteractiveDeviceButtonState.Pressed;
        }

        /// <summary>
        /// Requires exact equality, so a combined flag value does not match a single button.
        /// </summary>
        internal bool IsAnyButtonDown(UserInteractiveDeviceButton button)
        {
            return ButtonsState.Button == button;
        }

        /// <summary>
        /// Produce human readable string version of this object.
        /// </summary>
        /// <returns>String version.</returns>
        public override string ToString()
        {
            return string.Format("UserInteractiveDeviceEventArgs Position: {0} ButtonState: {1} EventType: {2}", Position, ButtonsState, EventType);
        }
    }
}

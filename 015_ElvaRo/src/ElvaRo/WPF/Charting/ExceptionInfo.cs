/*
 * Gathers a diagnostic snapshot for a chart error: ExceptionInfo bundles a chart message, a system
 * snapshot and a chart snapshot, and joins their texts. SystemInfo.GatherSystemInfo optionally
 * calls GatherGCStats and then reads memory, culture, OS and runtime data, with each read wrapped
 * so that a failure stores a fallback instead of throwing. ChartInfo.GatherChartInfo reads
 * process-wide chart counters and, for a non-null chart, that chart's license, render and layout
 * state. Until the gather calls run, the getters return default values; ToString hands a field
 * template and the struct to ChartTools.Create.
 */
using ElvaRo.WPF.Charting.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime;
using System.Text;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

 
 

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// DataGatheringSuccessful is a plain flag and is left out of ToString, which concatenates the
    /// message, system and chart text in that order.
    /// </summary>
    public struct ExceptionInfo{
        public bool DataGatheringSuccessful;
        public ChartMessageInfo ChartMessageInfo;
        public SystemInfo SystemInfo;
        public ChartInfo ChartInfo;
        
        
        public override string ToString()
        {
          StringBuilder stringBuilder = new StringBuilder(this.ChartMessageInfo.ToString());
          stringBuilder.Append(this.SystemInfo.ToString());
          stringBuilder.Append(this.ChartInfo.ToString());
          return stringBuilder.ToString();
        }
  }
    /// <summary>
    /// A caller-filled message record with public fields and no validation; no method in this
    /// struct assigns them.
    /// </summary>
    public struct ChartMessageInfo

    {
        /// <summary>
        /// A chart reference whose Handle and ChartType the message text names.
        /// </summary>
        public LightningChart Chart;

        public object Source;

        public MessageSeverity MessageSeverity;

        public MessageType MessageType;

        public string Description;

        public string Details;

        public DateTime TimeStamp;

        public string StackTrace;

        public Exception InternalError;

        

        /// <summary>
        /// Returns formatted string indicating all information saved in the struct.
        /// </summary>
        /// <returns>Formatted string indicating all information saved in the struct.</returns>
        public override string ToString()
        {
            // The template names each field as {this.Name}, including Chart's Handle and
            // ChartType, with {0} between entries; ChartTools.Create receives it together with
            // this struct.
            return ChartTools.Create(Environment.NewLine + "Source: {this.Source}{0}"
                 + ", MessageSeverity: {this.MessageSeverity}" + "{0}" +
                 ", MessageType: {this.MessageType}" + "{0}" +
                 ", Description: {this.Description}" + "{0}" +
                 ", Details: {this.Details}" + "{0}" +
                 "TimeStamp: {this.TimeStamp}" + "{0}" +
                 ", ChartHandle: {this.Chart.Handle}" + "{0}" +
                 ", ChartType: {this.Chart.ChartType}" + "{0}" +
                 ", StackTrace: {this.StackTrace}" + "{0}" +
                 ", InternalError: {this.InternalError}", this);
        }
    }

    /// <summary>
    /// Read-only properties over private fields that only GatherSystemInfo and GatherGCStats
    /// assign; Is64bit instead reads the environment on every access and reports the operating
    /// system's bitness, not the process's.
    /// </summary>
    public struct SystemInfo
    {
        /// <summary>
        /// Text values carry the unit appended on success and an explanation text on failure, so
        /// they are never null after GatherSystemInfo.
        /// </summary>
        public string AvailableRam

        {

            get { return availableRam; }

        }
        private string availableRam;

        public string UsedRam

        {

            get { return usedRam; }

        }
        private string usedRam;



        /// <summary>
        /// The Gen 0 to 2 heap sizes and finalization survivors come from GatherGCStats only; they
        /// read NaN after a failed counter read and zero before any gathering.
        /// </summary>
        public float Gen0HeapSize

        {

            get { return gen0HeapSize; }

        }
        private float gen0HeapSize;

        public float Gen1HeapSize

        {

            get { return gen1HeapSize; }

        }
        private float gen1HeapSize;

        public float Gen2HeapSize

        {

            get { return gen2HeapSize; }

        }
        private float gen2HeapSize;

        public float FinalizationSurvivors

        {

            get { return finalizationSurvivors; }

        }
        private float finalizationSurvivors;

        public OperatingSystem OS

        {

            get { return os; }

        }
        private OperatingSystem os;

        public bool Is64bit

        {

            get { return Environment.Is64BitOperatingSystem; }

        }

        public CultureInfo CultureInfo { get { return cultureInfo; } }
        private CultureInfo cultureInfo;

        public string NetFrameworkVersion { get { return netFrameworkVersion; } }
        private string netFrameworkVersion;
        
        /// <summary>
        /// Order: GC counters first when requested, then RAM, culture, OS and runtime version.
        /// Without gatherGCStats the heap fields keep their prior values, which are zero on a fresh
        /// struct.
        /// </summary>
        public void GatherSystemInfo(bool gatherGCStats)
        {
            if (gatherGCStats)
            {
                GatherGCStats();
            }

            try
            {
                // Machine-wide free memory in megabytes from the Memory category, stored as text
                // such as "2048 MB"; any exception stores the fixed fallback text instead.
                availableRam = new PerformanceCounter("Memory", "Available MBytes").NextValue().ToString() + " MB";
            }
            catch
            {
                availableRam = "Not available, unexpected exception.";
            }

            try
            {
                // Working-set bytes divided twice by 1024 give megabytes as a float: 52428800
                // bytes becomes "50 MB", and fractions keep their decimals.
                usedRam = (Process.GetCurrentProcess().WorkingSet64 / 1024f / 1024f).ToString() + " MB";
            }
            catch
            {
                usedRam = "Not available, unexpected exception.";
            }

            // A failure leaves the culture null rather than storing a text, so consumers of
            // CultureInfo and OS must allow null.
            try
            {
                cultureInfo = System.Globalization.CultureInfo.CurrentCulture;
            }
            catch 
            {
                cultureInfo = null;
            }

            try
            {
                os = Environment.OSVersion;
            }
            catch 
            {
                os = null;
            }

            try
            {
                // ImageRuntimeVersion is the runtime version recorded in this assembly's metadata,
                // which can differ from the runtime actually executing it.
                netFrameworkVersion = Assembly.GetExecutingAssembly().
                    ImageRuntimeVersion.ToString();
            }
            catch
            {
                netFrameworkVersion = "Not available, unexpected exception.";
            }

        }

        /// <summary>
        /// Gathers stats about garbage collector.
        /// </summary>
        public void GatherGCStats()
        {
            

            // Each counter reads the .NET CLR Memory instance named after the current process; a
            // failed read stores NaN, so it can be told apart from a real zero.
            try
            {
                // A new PerformanceCounter and a new Process lookup are made for each counter on
                // every call.
                gen0HeapSize = new PerformanceCounter(".NET CLR Memory", 
                "Gen 0 heap size", Process.GetCurrentProcess().ProcessName).NextValue();
            }
            catch
            {
                gen0HeapSize = float.NaN;
            }

            try
            {
                gen1HeapSize = new PerformanceCounter(".NET CLR Memory", "Gen 1 heap size",
                    Process.GetCurrentProcess().ProcessName).NextValue();
            }
            catch
            {
                gen1HeapSize = float.NaN;
            }

            try
            {
                gen2HeapSize = new PerformanceCounter(".NET CLR Memory", "Gen 2 heap size",
                    Process.GetCurrentProcess().ProcessName).NextValue();
            }
            catch
            {
                gen2HeapSize = float.NaN;
            }
            try
            {
                finalizationSurvivors = new PerformanceCounter(".NET CLR Memory", "Finalization Survivors",
                    Process.GetCurrentProcess().ProcessName).NextValue();
            }
            catch 
            {
                finalizationSurvivors = float.NaN;
            }
        }

        /// <summary>
        /// Returns formatted string indicating all information saved in the struct.
        /// </summary>
        /// <returns>Formatted string indicating all information saved in the struct.</returns>
        public override string ToString()
        {
            return ChartTools.Create(Environment.NewLine + @"
AvailableRam: {this.AvailableRam} 
UsedRam: {this.UsedRam} 
OS: {this.OS} 
Is64Bit: {this.Is64bit} 
CultureInfo: {this.CultureInfo}
NetFrameworkVersion: {this.NetFrameworkVersion}
Gen0HeapSize: {this.Gen0HeapSize}
Gen1HeapSize: {this.Gen1HeapSize}
Gen2HeapSize: {this.Gen2HeapSize}
FinalizationSurvivors: {this.FinalizationSurvivors}", this);
        }
  }

    /// <summary>
    /// A snapshot of process-wide chart counts plus, for one chart, its identity, licensing, error
    /// settings, rendering and layout state; GatherChartInfo is its only writer.
    /// </summary>
    public struct ChartInfo
    {
        public int CreatedCount
        {

            get { return createdCount; }

        }
        private int createdCount;


        public int AliveCount

        {

            get { return aliveCount; }

        }
        private int aliveCount;

        public int DisposedCount
        {

            get { return disposedCount; }

        }
        private int disposedCount;
        
        public int UndisposedCount

        {

            // Computed on each read from the three counts: 10 created, 3 alive and 6 disposed
            // gives 1.
            get { return createdCount - aliveCount - disposedCount; }

        }
        private int undisposedCount;

        public int Id

        {

            get { return id; }

        }
        private int  id;

        /// <summary>
        /// LicenseStatus, NagText and Version copy what the chart's license and version methods
        /// return at gathering time.
        /// </summary>
        public int LicenseStatus
        {

            get { return licenseStatus; }

        }
        private int licenseStatus;

        public string Version

        {

            get { return version; }

        }
        private string version;

        public string NagText

        {

            get { return nagText; }

        }
        private string nagText;

        public bool LastErrorHandled

        {

            get { return lastErrorHandled; }

        }
        private bool lastErrorHandled;

        public bool ThrowChartErrorsEnabled

        {

            get { return throwChartErrorsEnabled; }

        }
        private bool throwChartErrorsEnabled;

        public bool DeploymentKeyChanged

        {

            get { return deploymentKeyChanged; }

        }
        private bool deploymentKeyChanged;

        public bool DebuggerAttached
        {

            get { return debuggerAttached; }

        }
        private bool debuggerAttached;
        
        public bool IsDPIAware

        {

            get { return isDPIAware; }

        }
        private bool isDPIAware;

        public RenderOptionsCommon RenderOptions { get { return renderOptions; } }
        private RenderOptionsCommon renderOptions;

        public RenderDeviceInfo RenderDevice { get { return renderDevice; } }
        private RenderDeviceInfo renderDevice;
        
        public List<EngineInitResult> EngineInitResults { get { return engineInitResults; } }
        private List<EngineInitResult> engineInitResults;


        /// <summary>
        /// Pixel-alignment state covers whether alignment is on, whether the chart reports it OK,
        /// and the offset, with a flag telling whether that offset is final; all of it comes from
        /// the chart's own methods.
        /// </summary>
        public bool PixelAlignmentOffsetIsFinal
        {
            get { return pixelAlignmentOffsetIsFinal; }
        }
        private bool pixelAlignmentOffsetIsFinal;

       public PointFloat PixelAlignmentOffset
        {
            get { return pixelAlignmentOffset; }
        }

        private PointFloat pixelAlignmentOffset;


        public bool IsPixelAlignmentOn
        {

            get { return isPixelAlignmentOn; }

        }
        private bool isPixelAlignmentOn;

        public bool IsPixelAlignmentOK
        {

            get { return isPixelAlignmentOK; }

        }
        private bool isPixelAlignmentOK;
         
        
        /// <summary>
        /// Screen position and size come from PositionToScreen and from ActualWidth and
        /// ActualHeight at gathering time.
        /// </summary>
        public PointDouble ChartScreenPosition
        {

            get { return chartScreenPosition; }

        }
        private PointDouble chartScreenPosition;

        public double ChartWidth
        {
            get { return chartWidth; }
        }
        private double chartWidth;

        public double ChartHeight
        {
            get { return chartHeight; }
        }
        private double chartHeight;


        public ActiveView ActiveView
        {
            get { return activeView; }
        }
        private ActiveView activeView;
        
        /// <summary>
        /// Process-wide values are read even for a null chart; the chart-specific fields are
        /// assigned only when a chart is given, and otherwise keep their prior values.
        /// </summary>
        public void GatherChartInfo(LightningChart chart)
        {
            // The created, alive and disposed counts are read from static LightningChart methods
            // rather than from the given chart.
            createdCount = LightningChart.GetCreatedChartCount();
            aliveCount = LightningChart.GetTotalChartCount();
            disposedCount = LightningChart.GetDisposedChartCount();
            undisposedCount = CreatedCount - AliveCount - DisposedCount;
            // Debugger state and DPI awareness describe the process, not the chart.
            debuggerAttached = Debugger.IsAttached;
            isDPIAware = DpiHelper.CheckIsProcessDPIAware();
            deploymentKeyChanged = LightningChart.HasDeploymentKeyChanges();

            if (chart != null)
            {
                id = chart.id;
                string meh;
                // GetVersion returns two strings; only the first is kept as version, and the
                // second is discarded.
                chart.GetVersion(out version, out meh);
                licenseStatus = chart.GetCustomLicenseStatus();
                nagText = chart.GetLicenseMessages();
                
                // Only this call is guarded: on an exception the device info records Created as
                // false, while exceptions from the other chart calls reach the caller.
                try
                {
                    renderDevice = chart.GetRenderDeviceInfo();
                }
                catch
                {
                    renderDevice = new RenderDeviceInfo(){Created = false};
                }
                
                engineInitResults = chart.GetLastEngineInitResults();
                renderOptions = chart.m_renderOptions;
                lastErrorHandled = chart.GetLastErrorHandled();
                // ThrowChartErrorsEnabled mirrors the chart option ThrowChartExceptions at the
                // moment of gathering.
                throwChartErrorsEnabled = chart.m_chartOptions.ThrowChartExceptions;
                activeView = chart.m_chartType;

                chartWidth = chart.ActualWidth;
                chartHeight = chart.ActualHeight;
                // The chart's local origin (0,0) is mapped to screen coordinates and widened from
                // float to double.
                PointFloatXY pos = chart.PositionToScreen(new PointFloatXY(0, 0));
                chartScreenPosition = new PointDouble(pos.X, pos.Y);
                isPixelAlignmentOn = chart.IsPixelAlignmentOn();
                isPixelAlignmentOK = chart.IsPixelAlignmentOK();


                pixelAlignmentOffsetIsFinal = chart.PixelAlignmentOffsetIsFinal();
                pixelAlignmentOffset = chart.PixelAlignmentOffset();

            }
         }

      
        /// <summary>
        /// Returns formatted string indicating all information saved in the struct.
        /// </summary>
        /// <returns>Formatted string indicating all information saved in the struct.</returns>
        public override string ToString()
        {
            return ChartTools.Create(Environment.NewLine + @"
CreatedCount: {this.CreatedCount}
AliveCount: {this.AliveCount}
DisposedCount: {this.DisposedCount}
UndisposedCount: {this.UndisposedCount}
Id: {this.Id}
LicenseStatus: {this.LicenseStatus}
NagText: {this.NagText}
LastErrorHandled: {this.LastErrorHandled}
ThrowChartErrorsEnabled: {this.ThrowChartErrorsEnabled}
DeploymentKeyChanged: {this.DeploymentKeyChanged}
DebuggerAttached: {this.DebuggerAttached}
IsDPIAware: {this.IsDPIAware}
RenderOptions: {this.RenderOptions}
RenderDevice: {this.RenderDevice}
EngineInitReports: {this.EngineInitResults}
PixelAlignmentOffsetIsFinal: {this.PixelAlignmentOffsetIsFinal}
PixelAlignmentOffset: {this.PixelAlignmentOffset}
IsPixelAlignmentOn: {this.IsPixelAlignmentOn}
IsPixelAlignmentOK: {this.IsPixelAlignmentOK}
ChartScreenPosition: {this.ChartScreenPosition}
ChartWidth: {this.ChartWidth}
ChartHeight: {this.ChartHeight}", this);
        }
    }    
}

using System;
using System.Diagnostics;
using System.Text;
using System.Reflection;
using RD = ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting;

namespace ElvaRo.WinForms.Charting 
{
  /// <summary>
  /// ExceptionInfo holds information when exception.
  /// </summary>
  public struct ExceptionInfo
  {
    /// <summary>
    /// True when the data gathering was successful.
    /// </summary>
    public bool DataGatheringSuccessful;
    /// <summary>
    /// The chart message info object that was thrown.
    /// </summary>
    public ChartMessageInfo ChartMessageInfo;
    /// <summary>
    /// Gathered system info.
    /// </summary>
    public SystemInfo SystemInfo;
    /// <summary>
    /// Gathered chart info.
    /// </summary>
    public ChartInfo ChartInfo;


    /// <summary>
    /// Creates a string representation of exception.
    /// </summary>
    /// <returns>Creates a string representation of exception.</returns>
    public override string ToString()
    {
      // Sections are appended in a fixed order: message, system info, chart info.
      StringBuilder message = new StringBuilder(this.ChartMessageInfo.ToString());
      message.Append(this.SystemInfo.ToString());
      message.Append(this.ChartInfo.ToString());
      return message.ToString();
    }
  }

  /// <summary>
  /// Chart message with full stack trace. This object is also used when chart internal error is thrown.
  /// </summary>
  public struct ChartMessageInfo
  {
    /// <summary>
    /// Severity of the issue.
    /// </summary>
    public MessageSeverity MessageSeverity;
    /// <summary>
    /// Type of the issue.
    /// </summary>
    public MessageType MessageType;
    /// <summary>
    /// Specific data related to circumstances.
    /// </summary>
    public string Details;
    /// <summary>
    /// Time of the issue or exception.
    /// </summary>
    public DateTime TimeStamp;
    /// <summary>
    /// Chart guilty of the creating the issue.
    /// </summary>
    public LightningChart Chart;
    /// <summary>
    /// The source of the issue, usually a chart or a series.
    /// </summary>
    public Object Source;
    /// <summary>
    /// Description of the exception.
    /// </summary>
    public string Description;
    /// <summary>
    /// Stack trace where the exception was thrown.
    /// </summary>
    public string StackTrace;
    /// <summary>
    /// Original internal exception object if there is any. Can be null.
    /// </summary>
    public Exception InternalError;


    /// <summary>
    /// Returns a detailed string output of the info.
    /// </summary>
    /// <returns>A detailed string output of the info.</returns>
    public override string ToString()
    {
      return ChartTools.GetAllProperties(Environment.NewLine + "ChartMessageInfo", this);
    }
  }

  /// <summary>
  /// Basic system info when exception has been thrown.
  /// </summary>
  public struct SystemInfo
  {
    private string availableRam;
    private string usedRam;
    private string netFrameworkVersion;
    /// <summary>
    /// Each GC figure is NaN when its performance counter could not be read.
    /// </summary>
    private float gen0HeapSize;

    private float gen1HeapSize;
    private float gen2HeapSize;
    private float finalizationSurvivors;
    private System.OperatingSystem os;
    private System.Globalization.CultureInfo cultureInfo;

    /// <summary>
    /// Returns the available Ram in megabytes.
    /// </summary>
    public string AvailableRam
    {
      get { return this.availableRam; }
    }

    /// <summary>
    /// Returns the used Ram in megabytes.
    /// </summary>
    public string UsedRam
    {
      get { return this.usedRam; }
    }

    /// <summary>
    /// ".NET Generation 0 Heap.".
    /// </summary>
    public float Gen0HeapSize
    {
      get { return this.gen0HeapSize; }
    }

    /// <summary>
    /// ".NET Generation 1 Heap.".
    /// </summary>
    public float Gen1HeapSize
    {
      get { return this.gen1HeapSize; }
    }

    /// <summary>
    /// ".NET Generation 2 Heap.".
    /// </summary>
    public float Gen2HeapSize
    {
      get { return this.gen2HeapSize; }
    }

    /// <summary>
    /// "Average number of objects in Gen0 that get promoted to Gen1. Calculated directly from ".NET memory counters"".
    /// </summary>
    public float FinalizationSurvivors
    {
      get { return this.finalizationSurvivors; }
    }

    /// <summary>
    /// Returns information about the Operating System.
    /// </summary>
    public System.OperatingSystem OS
    {
      get { return this.os; }
    }

    /// <summary>
    /// Tells if the Operating System is 64 bit.
    /// </summary>
    public bool Is64bit
    {
      get { return Environment.Is64BitOperatingSystem; }
    }

    /// <summary>
    /// Returns the local ISO culture name.
    /// </summary>
    public System.Globalization.CultureInfo CultureInfo
    {
      get { return this.cultureInfo; }
    }

    /// <summary>
    /// Returns last used .NET framework version.
    /// </summary>
    public string NetFrameworkVersion
    {
      get { return this.netFrameworkVersion; }
    }

    #region methods
    /// <summary>
    /// Refreshes system counters. Call before use.
    /// </summary>
    /// <param name="gatherGCStats">When true, Gen0 and Gen1 heap usages are gathered.</param>
    public void GatherSystemInfo(bool gatherGCStats)
    {
      // The GC counters are optional because each one creates several performance counters.
      if (gatherGCStats)
        GatherGCStats();

      #region try to get available RAM.
      try
      {
        PerformanceCounter ramCounter;
        // The counter is created on every call and can throw when performance counters are
        // unavailable. The fallback text is then stored instead of a number.
        ramCounter = new PerformanceCounter("Memory", "Available MBytes");
        availableRam = ramCounter.NextValue().ToString() + " MB";
      }
      catch
      {
        availableRam = "not supported";
      }
      #endregion
      #region try to get used RAM.
      try
      {
        // Converts bytes to megabytes, for example 52428800 bytes becomes 50 MB.
        usedRam = (Process.GetCurrentProcess().WorkingSet64 / 1024.0f / 1024.0f).ToString() + " MB";
      }
      catch
      {
        // A failure here writes availableRam, not usedRam, so usedRam keeps its earlier value.
        availableRam = "not supported";
      }
      #endregion
      #region try to get current culture info.
      try
      {
        this.cultureInfo = System.Globalization.CultureInfo.CurrentCulture;
      }
      catch
      {
        this.cultureInfo = null;
      }
      #endregion
      #region try to get OS info.
      try
      {
        this.os = System.Environment.OSVersion;
      }
      catch
      {
        this.os = null;
      }
      #endregion
      #region try to get .NET Framework version.
      try
      {
        // Reports the runtime version the executing assembly was built against.
        this.netFrameworkVersion = Assembly.GetExecutingAssembly().ImageRuntimeVersion;
      }
      catch
      {
        this.netFrameworkVersion = "not supported";
      }
      #endregion
    }

    /// <summary>
    /// Gathers only garbage collection info.
    /// </summary>
    public void GatherGCStats()
    {
      #region Generation 0 Heap.
      try
      {
        PerformanceCounter gen0HeapCounter;
        // The counter instance is chosen by process name, so another process with the same name
        // can share that instance.
        gen0HeapCounter = new PerformanceCounter(".NET CLR Memory", "Gen 0 heap size", Process.GetCurrentProcess().ProcessName);
        this.gen0HeapSize = gen0HeapCounter.NextValue();
      }
      catch
      {
        // NaN marks a counter that could not be read, so that it is not confused with a real zero.
        this.gen0HeapSize = Single.NaN;
      }
      #endregion
      #region Generation 1 Heap.
      try
      {
        PerformanceCounter gen1HeapCounter;
        gen1HeapCounter = new PerformanceCounter(".NET CLR Memory", "Gen 1 heap size", Process.GetCurrentProcess().ProcessName);
        this.gen1HeapSize = gen1HeapCounter.NextValue();
      }
      catch
      {
        this.gen1HeapSize = Single.NaN;
      }
      #endregion
      #region Generation 2 Heap.
      try
      {
        PerformanceCounter gen2HeapCounter;
        gen2HeapCounter = new PerformanceCounter(".NET CLR Memory", "Gen 2 heap size", Process.GetCurrentProcess().ProcessName);
        this.gen2HeapSize = gen2HeapCounter.NextValue();
      }
      catch
      {
        this.gen2HeapSize = Single.NaN;
      }
      #endregion
      #region finalization survivors
      try
      {
        PerformanceCounter finalizersCounter;
        finalizersCounter = new PerformanceCounter(".NET CLR Memory", "Finalization Survivors", Process.GetCurrentProcess().ProcessName);
        this.finalizationSurvivors = finalizersCounter.NextValue();
      }
      catch
      {
        this.finalizationSurvivors = Single.NaN;
      }
      #endregion
    }

    /// <summary>
    /// Returns definitive string of the object.
    /// </summary>
    /// <returns>Definitive string of the object.</returns>
    public override string ToString()
    {
      return ChartTools.GetAllProperties(Environment.NewLine + "SystemInfo", this);
    }
    #endregion
  }

  /// <summary>
  /// Basic chart info when the exception has been thrown.
  /// </summary>
  public struct ChartInfo
  {
    private int m_createdCount;
    private int m_aliveCount;
    private int m_disposedCount;
    private int m_undisposedCount;

    private double m_width;
    private double m_height;
    private string m_version; private string m_nagText;
    private bool m_LastErrorHandled;
    private bool m_ThrowChartErrorsEnabled;
    private bool m_DeploymentKeyChanged;
    private bool m_debuggerAttached;
    private bool m_IsDPIAware;
    private bool isPixelAlignmentOn;
    private bool isPixelAlignmentOK;

    private int id;
    private int licenseStatus;
    private PointDouble chartScreenPosition;
    private PointFloat pixelAlignmentOffset;
    private RenderOptionsCommon renderOptions;
    private RenderDeviceInfo renderDevice;
    private System.Collections.Generic.List<EngineInitResult> engineInitResults;
    private bool pixelAlignmentOffsetIsFinal;



    #region properties

    /// <summary>
    /// How many charts have been created after last application start.
    /// </summary>
    public int CreatedCount
    {
      get { return m_createdCount; }
    }

    /// <summary>
    /// Currently alive charts.
    /// </summary>
    public int AliveCount
    {
      get { return m_aliveCount; }
    }

    /// <summary>
    /// Disposed chart count.
    /// </summary>
    public int DisposedCount
    {
      get { return m_disposedCount; }
    }

    /// <summary>
    /// Non-disposed and forgotten charts.
    /// </summary>
    public int UndisposedCount
    {
      // Derived from the counts rather than read from the stored field. For example, 10 created, 3
      // alive and 5 disposed gives 2.
      get { return m_createdCount - m_aliveCount - m_disposedCount; }
    }

    /// <summary>
    /// Unique chart ID, > 0.
    /// </summary>
    public int Id
    {
      get { return id; }
    }

    /// <summary>
    /// License status, SizeAndCodeLimited or IndividualDeveloper, Royalty etc.
    /// </summary>
    public int LicenseStatus
    { 
      get { return licenseStatus; }
    }

    /// <summary>
    /// Product version.
    /// </summary>
    public string Version
    {
      get { return m_version; }
    }

    /// <summary>
    /// License type, CPU core limited royalty, etc.
    /// </summary>
    public string NagText
    {
      get { return m_nagText; }
    }


    /// <summary>
    /// Last error handled. True if no errors handled.
    /// </summary>
    public bool LastErrorHandled
    {
      get { return m_LastErrorHandled; }
    }

    /// <summary>
    /// True when throwing exceptions is on.
    /// </summary>
    public bool ThrowChartErrorsEnabled
    {
      get { return m_ThrowChartErrorsEnabled; }
    }

    /// <summary>
    /// Returns true if DeploymentKey was set after any create chart action.
    /// </summary>
    public bool DeploymentKeyChanged
    {
      get { return m_DeploymentKeyChanged; }
    }

    /// <summary>
    /// True of debugger process was attached.
    /// </summary>
    public bool DebuggerAttached
    {
      get { return m_debuggerAttached; }
    }

    /// <summary>
    /// True if chart has been set DPI aware.
    /// </summary>
    public bool IsDPIAware
    {
      get { return m_IsDPIAware; }
    }


    /// <summary>
    /// Cached initial state.
    /// </summary>
    public RenderOptionsCommon RenderOptions
    {
      get { return this.renderOptions; }
    }
    /// <summary>
    /// SDK internal.
    /// </summary>
    public RenderDeviceInfo RenderDevice
    {
      get { return this.renderDevice; }
    }
    /// <summary>
    /// Last possible engine initialization reasons.
    /// </summary>
    public System.Collections.Generic.List<EngineInitResult> EngineInitResults
    {
      get { return this.engineInitResults; }
    }

    /// <summary>
    /// True if chart is set to align render to physical device pixels with OpenGL.
    /// </summary>
    public bool PixelAlignmentOffsetIsFinal
    {
      get { return pixelAlignmentOffsetIsFinal; }
    }

    /// <summary>
    /// Last global offsetting of graphics that denotes how original screen position and PixelsAligned device position of the chart differ by.
    /// </summary>
    public PointFloat PixelAlignmentOffset
    {
      get { return pixelAlignmentOffset; }
    }

    /// <summary>
    /// True if chart is set to align render to physical device pixels with OpenGL and is active.
    /// </summary>
    public bool IsPixelAlignmentOn
    {
      get { return isPixelAlignmentOn; }
    }

    /// <summary>
    /// True if app has not forced non-accelerated Dx rendering.
    /// </summary>
    public bool IsPixelAlignmentOK
    {
      get { return isPixelAlignmentOK; }
    }

    /// <summary>
    /// Chart position in desktop coordinates.
    /// </summary>
    public PointDouble ChartScreenPosition
    {
      get { return chartScreenPosition; }
    }

    /// <summary>
    /// Chart width.
    /// </summary>
    public double ChartWidth
    {
      get { return this.m_width; }
    }

    /// <summary>
    /// Chart height.
    /// </summary>
    public double ChartHeight
    {
      get { return this.m_height; }
    }

    /// <summary>
    /// Chart rendering view.
    /// </summary>
    public ActiveView ActiveView
    {
      get { return activeView; }
    }
    private ActiveView activeView;
    #endregion


    #region methods
    /// <summary>
    /// Refreshes chart counters. Call before use.
    /// </summary>
    public void GatherChartInfo(LightningChart chart)
    {
      m_createdCount = LightningChart.ibifk();
      m_aliveCount = LightningChart.GetTotalChartCount();
      m_disposedCount = LightningChart.m_IsReparentedCustomChart;
      // Same formula as UndisposedCount, stored as a snapshot taken at gather time.
      m_undisposedCount = this.CreatedCount - this.AliveCount - this.DisposedCount;

      #region try to get debugger info.
      this.m_debuggerAttached = System.Diagnostics.Debugger.IsAttached;
      #endregion
      #region try to get DPI info.
      this.m_IsDPIAware = DpiHelper.CheckIsProcessDPIAware();
      #endregion
      #region get deployment key change state
      this.m_DeploymentKeyChanged = LightningChart.HasDeploymentKeyBeenSet();
      #endregion

      // With a null chart only the static counters and flags are filled in, and the per-chart
      // fields stay at their defaults.
      if (chart != null)
      {
        #region get ID.
        this.id = chart.m_id;
        #endregion
        #region get version
        string unused;
        // Only the first output of GetVersion is kept.
        chart.GetVersion(out m_version, out unused);
        #endregion
        #region license status
        this.licenseStatus = chart.LicenseStatus;
        #endregion
        #region NagText
        this.m_nagText = chart.GetLicenceNagTexts();
        #endregion
        #region try to get render device
        try
        {
          this.renderDevice = chart.GetRenderDeviceInfo();
        }
        catch
        {
          // When the query throws, a placeholder with Created false is stored so the report still
          // shows something.
          this.renderDevice = new RenderDeviceInfo() { Created = false };
        }
        #endregion
        #region get engine init reasons
        this.engineInitResults = chart.GetLastEngineInitResults();
        #endregion
        #region get render options
        this.renderOptions = chart.m_renderOptions;
        #endregion
        #region get last error handled
        this.m_LastErrorHandled = chart.WasMessageHandled();
        #endregion
        #region get chart options throw exceptions
        this.m_ThrowChartErrorsEnabled = chart.m_chartOptions.ThrowChartExceptions;
        #endregion
        #region get chart type
        this.activeView = chart.m_chartType;
        #endregion
        #region get chart width and height
        this.m_width = chart.Width;
        this.m_height = chart.Height;
        #endregion
        #region get chart position
        // Maps the control's origin (0, 0) to screen coordinates to find the chart's position.
        PointFloatXY p = chart.ibijp(new PointFloatXY(0, 0));
        this.chartScreenPosition = new PointDouble((double)p.X, (double)p.Y);


        #endregion
      }
    }

    /// <summary>
    /// Returns definitive string of the object.
    /// </summary>
    /// <returns>Definitive string of the object.</returns>
    public override string ToString()
    {
      return ChartTools.GetAllProperties(Environment.NewLine + "ChartInfo", this);
    }
    #endregion
  }
}

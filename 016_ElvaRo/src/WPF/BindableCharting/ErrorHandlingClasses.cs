using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Media;
using ElvaRo;
using System.Linq;
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Struct that contains information gathered about system errors (.NET objects, as opposed to LightningChart exceptions).
	/// </summary>
	public struct ExceptionInfo
	{
		/// <summary>
		/// Holds every section of one error report. ToString joins the message, system and chart
		/// sections in that order.
		/// </summary>
		public bool DataGatheringSuccessful;
		public ChartMessageInfo ChartMessageInfo;
		public SystemInfo SystemInfo;
		public ChartInfo ChartInfo;

		/// <summary>
		/// Builds a string from all the structs in ExceptionInfo.
		/// </summary>
		/// <returns>String containing information from all the structs.</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(ChartMessageInfo.ToString());
			sb.Append(SystemInfo.ToString());
			sb.Append(ChartInfo.ToString());
			return sb.ToString();
		}
	}


	/// <summary>
	/// Struct that represents a LightningChart chart message.
	/// </summary>
	public struct ChartMessageInfo
	{
		/// <summary>
		/// Severity of the message.
		/// </summary>
		public MessageSeverity MessageSeverity;
		/// <summary>
		/// Type of the message.
		/// </summary>
		public MessageType MessageType;
		/// <summary>
		/// Any extra details associated with the message.
		/// </summary>
		public string Details;
		/// <summary>
		/// Timestamp of the message. Use .Second, .Minute, .Millisecond to get time when it happened.
		/// </summary>
		public DateTime TimeStamp;
		/// <summary>
		/// LightningChart crash was thrown onto.
		/// </summary>
		public LightningChart Chart;
		/// <summary>
		/// Thrower of the message (if applicable,may be null).
		/// </summary>
		public object Source;
		/// <summary>
		/// Short description of the message.
		/// </summary>
		public string Description;
		/// <summary>
		/// Stack trace of the exception (if applicable, may be null).
		/// </summary>
		public string StackTrace;
		/// <summary>
		/// Inner exception of the message (if applicable, may be null).
		/// </summary>
		public Exception InternalError;

		/// <summary>
		/// Builds a string from all the structs in ExceptionInfo.
		/// </summary>
		/// <returns>String containing information from all the structs.</returns>
		public override string ToString()
		{
			return ChartTools.WriteStructToString(Environment.NewLine + "----------ChartMessageInfo----------", this);
		}
	}

	/// <summary>
	/// Struct that contains information gathered about the system (OS, RAM, GC).
	/// </summary>
	public struct SystemInfo
	{
		private string m_strAvailableRam;
		private string m_strUsedRam;
		private string m_strNetFrameworkVersion;
		private float m_fGen0HeapSize, m_fGen1HeapSize, m_fGen2HeapSize, m_fFinalizationSurvivors;
		private OperatingSystem m_OS;
		private CultureInfo m_cultureInfo;

		/// <summary>
		/// Amount of memory still available in MB.
		/// </summary>
		public string AvailableRam { get { return m_strAvailableRam; } }
		/// <summary>
		/// Amount of memory used by your application in MB.
		/// </summary>
		public string UsedRam { get { return m_strUsedRam; } }
		/// <summary>
		/// Size of the Gen 0 heap.
		/// </summary>
		public float Gen0HeapSize { get { return m_fGen0HeapSize; } }
		/// <summary>
		/// Size of the Gen 1 heap.
		/// </summary>
		public float Gen1HeapSize { get { return m_fGen1HeapSize; } }
		/// <summary>
		/// Size of the Gen 2 heap.
		/// </summary>
		public float Gen2HeapSize { get { return m_fGen2HeapSize; } }
		/// <summary>
		/// Amount of memory that just survived destructors.
		/// </summary>
		public float FinalizationSurvivors { get { return m_fFinalizationSurvivors; } }
		/// <summary>
		/// Operating system information.
		/// </summary>
		public OperatingSystem OS { get { return m_OS; } }
		/// <summary>
		/// Is the architecture x64?
		/// </summary>
		public bool Is64bit { get { return Environment.Is64BitOperatingSystem; } }
		/// <summary>
		/// CultureInfo of the application.
		/// </summary>
		public CultureInfo CultureInfo { get { return m_cultureInfo; } }
		/// <summary>
		/// .NET Framework version of the application.
		/// </summary>
		public string NetFrameworkVersion { get { return m_strNetFrameworkVersion; } }

		/// <summary>
		/// Gathers basic information about the system.
		/// </summary>
		/// <param name="gatherGCStats">Are statistics about the Garbage Collector gathered?</param>
		public void GatherSystemInfo(bool gatherGCStats)
		{
			if (gatherGCStats)
				GatherGCStats();

			try
			{
				// Each value is read inside its own try, so a missing counter or denied access
				// gives a text or NaN placeholder instead of failing the whole report.
				m_strAvailableRam = new PerformanceCounter("Memory", "Available MBytes").NextValue() + " MB";
			}
			catch { m_strAvailableRam = "Failed to fetch available ram amount!"; }
			try
			{
				// WorkingSet64 is in bytes. Dividing by 1024 twice gives MB, for example 104857600
				// bytes gives "100 MB".
				m_strUsedRam = Process.GetCurrentProcess().WorkingSet64 / 1024.0f / 1024.0f + " MB";
			}
			catch { m_strAvailableRam = "Failed to fetch used ram amount!"; }
			try
			{
				m_cultureInfo = CultureInfo.CurrentCulture;
			}
			catch { m_cultureInfo = null; }
			try
			{
				m_OS = Environment.OSVersion;
			}
			catch { m_OS = null; }
			try
			{
				// ImageRuntimeVersion gives the CLR version the assembly was built against, which
				// is not necessarily the installed framework version.
				m_strNetFrameworkVersion = Assembly.GetExecutingAssembly().ImageRuntimeVersion;
			}
			catch { m_strNetFrameworkVersion = "Failed to get .NET Framework information!"; }
		}

		/// <summary>
		/// Gets GC-related information.
		/// </summary>
		public void GatherGCStats()
		{
			try
			{
				// Counters are looked up by process name. If several processes share the name, the
				// instance found may not be this process. On failure the value is NaN.
				m_fGen0HeapSize = new PerformanceCounter(".NET CLR Memory", "Gen 0 heap size", Process.GetCurrentProcess().ProcessName).NextValue();
			}
			catch { m_fGen0HeapSize = float.NaN; }
			try
			{
				m_fGen1HeapSize = new PerformanceCounter(".NET CLR Memory", "Gen 1 heap size", Process.GetCurrentProcess().ProcessName).NextValue();
			}
			catch { m_fGen1HeapSize = float.NaN; }
			try
			{
				m_fGen2HeapSize = new PerformanceCounter(".NET CLR Memory", "Gen 2 heap size", Process.GetCurrentProcess().ProcessName).NextValue();
			}
			catch { m_fGen2HeapSize = float.NaN; }
			try
			{
				m_fFinalizationSurvivors = new PerformanceCounter(".NET CLR Memory", "Finalization Survivors", Process.GetCurrentProcess().ProcessName).NextValue();
			}
			catch { m_fFinalizationSurvivors = float.NaN; }
		}

		/// <summary>
		/// Builds a string from all the structs in ExceptionInfo.
		/// </summary>
		/// <returns>String containing information from all the structs.</returns>
		public override string ToString()
		{
			return ChartTools.WriteStructToString(Environment.NewLine + "----------SystemInfo----------", this);
		}
	}

	/// <summary>
	/// Struct that contains information gathered about a LightningChart chart.
	/// </summary>
	public struct ChartInfo
	{
		private int m_iCreatedCount;
		private int m_iAliveCount;
		private int m_iDisposedCount;
		private int m_iUndisposedCount;
		private int m_iId;
		private int m_iLicenseStatus;
		private double m_dChartWidth, m_dChartHeight;
		private string m_strVersion;
		private string m_strNagText;
		private bool m_bIsPixelAlignmentOn;
		private bool m_bIsPixelAlignmentOk;
		private bool m_bPixelAlignmentOffsetIsFinal;
		private bool m_bLastErrorHandled;
		private bool m_bThrowChartErrorsEnabled;
		private bool m_bDeploymentKeyChanged;
		private bool m_bIsDPIAware;
		private bool m_bDebuggerAttached;
		private PointDouble m_pdChartScreenPosition;
		private PointFloat m_pfPixelAlignmentOffset;
		private Views.RenderOptionsCommon m_renderOptions;
		private RenderDeviceInfo m_renderDevice;
		private List<EngineInitResult> m_listEngineInitResults;
		private ActiveView m_activeView;

		/// <summary>
		/// How many LightningChart charts has been created up until now. This includes all created charts, dead or alive.
		/// </summary>
		public int CreatedCount { get { return m_iCreatedCount; } }
		/// <summary>
		/// How many charts are alive (i.e. disposed of properly). If this is much greater than CreatedCount, you should check you app.
		/// </summary>
		public int AliveCount { get { return m_iAliveCount; } }
		/// <summary>
		/// How many charts has been disposed of properly.
		/// </summary>
		public int DisposedCount { get { return m_iDisposedCount; } }
		/// <summary>
		/// How many charts have created, but not yet disposed of.
		/// </summary>
		public int UndisposedCount { get { return m_iCreatedCount - m_iAliveCount - m_iDisposedCount; } }
		/// <summary>
		/// Unique ID of the chart.
		/// </summary>
		public int Id { get { return m_iId; } }
		/// <summary>
		/// Any LightningChart license status.
		/// </summary>
		public int LicenseStatus { get { return m_iLicenseStatus; } }
		/// <summary>
		/// Version string of LightningChart.
		/// </summary>
		public string Version { get { return m_strVersion; } }
		/// <summary>
		/// Trial license nag text.
		/// </summary>
		public string NagText { get { return m_strNagText; } }
		/// <summary>
		/// Was the last error handled properly by the app? True de facto if throwing was disabled, when errors occur.
		/// </summary>
		public bool LastErrorHandled { get { return m_bLastErrorHandled; } }
		/// <summary>
		/// Are errors thrown on LightningChart-generated exceptions?
		/// </summary>
		public bool ThrowChartErrorsEnabled { get { return m_bThrowChartErrorsEnabled; } }
		/// <summary>
		/// Has the deployment key been changed from defaults?
		/// </summary>
		public bool DeploymentKeyChanged { get { return m_bDeploymentKeyChanged; } }
		/// <summary>
		/// Is a debugger attached to the application?
		/// </summary>
		public bool DebuggerAttached { get { return m_bDebuggerAttached; } }
		/// <summary>
		/// Is the process DPI aware?
		/// </summary>
		public bool IsDPIAware { get { return m_bIsDPIAware; } }
		/// <summary>
		/// Options used by the renderer.
		/// </summary>
		public Views.RenderOptionsCommon RenderOptions { get { return m_renderOptions; } }
		/// <summary>
		/// Information about the render device.
		/// </summary>
		public RenderDeviceInfo RenderDevice { get { return m_renderDevice; } }
		/// <summary>
		/// Does the lower level DirectX engine throw any initialization errors in its exception chain?
		/// </summary>
		public List<EngineInitResult> EngineInitResults { get { return m_listEngineInitResults; } }
		/// <summary>
		/// Is the pixel alignment offset set to final values (e.g. stops used for drawing)?
		/// </summary>
		public bool PixelAlignmentOffsetIsFinal { get { return m_bPixelAlignmentOffsetIsFinal; } }
		/// <summary>
		/// The pixel alignment offset (needed for rectangular charts to draw crisp charts without antialiasing).
		/// </summary>
		public PointFloat PixelAlignmentOffset { get { return m_pfPixelAlignmentOffset; } }
		/// <summary>
		/// Is pixel alignment even enabled (normally only in rectangle charts).
		/// </summary>
		public bool IsPixelAlignmentOn { get { return m_bIsPixelAlignmentOn; } }
		/// <summary>
		/// Does it behave as it is supposed to.
		/// </summary>
		public bool IsPixelAlignmentOK { get { return m_bIsPixelAlignmentOk; } }
		/// <summary>
		/// Where on the screen is the chart on the monitor? (needed for pixel alignment).
		/// </summary>
		public PointDouble ChartScreenPosition { get { return m_pdChartScreenPosition; } }
		/// <summary>
		/// Width of the chart in pixels (double).
		/// </summary>
		public double ChartWidth { get { return m_dChartWidth; } }
		/// <summary>
		/// Height of the chart in pixels (double).
		/// </summary>
		public double ChartHeight { get { return m_dChartHeight; } }
		/// <summary>
		/// View in use (rectangle or polar).
		/// </summary>
		public ActiveView ActiveView { get { return m_activeView; } }

		/// <summary>
		/// Gathers basic information about a LightningChart chart.
		/// </summary>
		/// <param name="chart">Chart to get information from.</param>
		public void GatherChartInfo(LightningChart chart)
		{
			m_iCreatedCount = LightningChart.GetCreatedChartsCount();
			m_iAliveCount = LightningChart.GetTotalChartCount();
			m_iDisposedCount = LightningChart.GetDisposedChartsCount();
			// Created minus alive minus disposed. For example, 10 created, 3 alive and 6 disposed
			// gives 1.
			m_iUndisposedCount = CreatedCount - AliveCount - DisposedCount;
			m_bDebuggerAttached = Debugger.IsAttached;
			m_bIsDPIAware = DpiHelper.CheckIsProcessDPIAware();
			m_bDeploymentKeyChanged = LightningChart.IsDeploymentKeyChanged();

			// The counters above are global and are filled even without a chart. The
			// chart-specific fields below stay at their defaults when chart is null.
			if (chart != null)
			{
				m_iId = chart.m_iID;
				string strTemp; chart.GetVersion(out m_strVersion, out strTemp);
				m_iLicenseStatus = chart.GetLicenseStatus();
				m_strNagText = chart.GetLicenceNagTexts();
				// A failing device query must not stop report gathering, so a device info with
				// Created = false is stored instead.
				try { m_renderDevice = chart.GetRenderDeviceInfo(); }
				catch { m_renderDevice = new RenderDeviceInfo { Created = false }; }
				m_listEngineInitResults = chart.GetLastEngineInitResults();
				m_renderOptions = chart.m_renderOptions;
				m_bLastErrorHandled = chart.GetLastErrorHandled();
				m_bThrowChartErrorsEnabled = chart.m_chartOptions.ThrowChartExceptions;
				m_activeView = chart.m_chartType;
				m_dChartWidth = chart.ActualWidth;
				m_dChartHeight = chart.ActualHeight;
				// Converts the chart's top-left corner (0,0) to screen coordinates.
				PointFloatXY result = chart.PositionToScreen(new PointFloatXY(0, 0));
				m_pdChartScreenPosition = new PointDouble((double)result.X, (double)result.Y);
				m_bIsPixelAlignmentOn = chart.IsPixelAlignmentOn();
				m_bIsPixelAlignmentOk = chart.IsPixelAlignmentOK();
				m_bPixelAlignmentOffsetIsFinal = chart.PixelAlignmentOffsetIsFinal();
				m_pfPixelAlignmentOffset = chart.PixelAlignmentOffset();
			}
		}

		/// <summary>
		/// Builds a string from all the structs in ExceptionInfo.
		/// </summary>
		/// <returns>String containing information from all the structs.</returns>
		public override string ToString()
		{
			return ChartTools.WriteStructToString(Environment.NewLine + "----------ChartInfo----------", this);
		}
	}
}

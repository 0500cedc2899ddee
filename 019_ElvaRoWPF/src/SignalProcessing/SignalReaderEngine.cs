/*
 * Plays back recorded signal files (PCM WAV and two binary formats with a 12-byte header of
 * channel count and sampling rate) as if they were live, releasing samples at the file's sampling
 * rate and raising events for data, markers, start, stop and end of file. OpenFile reads the
 * header and fills the format fields; StartSignalReader then drives reading either from a
 * background thread or from a DispatcherTimer. Both paths share the same timing fields and the
 * ReadSampleBundles* readers, which turn raw bytes into per-channel double arrays scaled by
 * m_dFactor. m_readThread being non-null marks a running reader, and OpenFile and ReadFilePreview
 * refuse to work while it is set. ReadFilePreview decodes a whole file at once, but only after
 * CheckLicense succeeds.
 */
using System;
using System.ComponentModel;
using ElvaRo.WPF;
using ElvaRo.Licensing;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Threading;
using System.Windows.Threading;

namespace ElvaRo.WPF.SignalProcessing
{
      /// <summary>
      /// Registers itself with CustomWeakEventManager on construction so that licence status pushed
      /// by that manager lands in m_int32_licStatus; the finalizer unregisters it.
      /// </summary>
      internal sealed class SignalReaderEngine : IWeakEventListener
    {

		/// <summary>
		/// Index into validationInfo that ReadFilePreview requires to be non-zero before it decodes
		/// a file.
		/// </summary>
		internal const int ValidationInfoFlagIndex = 14;

	[global::System.NonSerialized]
	private DataGeneratedEventHandler m_dataGenerated;

	[global::System.NonSerialized]
	private MarkerReadEventHandler m_markerRead;

	[global::System.NonSerialized]
	private StartedEventHandler m_started;

	[global::System.NonSerialized]
	private StoppedEventHandler m_stopped;

	[global::System.NonSerialized]
	private EndOfFileEventHandler m_endOfFile;

	internal const bool DefaultDesignMode = false;

	internal const bool DefaultLicensed = false;

	internal const ThreadType DefaultThreadType = ThreadType.Thread;

	internal const double DefaultFactor = 1.0;

	internal const uint DefaultTimerInterval = 10u;

	internal const bool DefaultRealTime = false;

	[global::System.NonSerialized]
	private BinaryReader m_binaryFileInput;

	[global::System.NonSerialized]
	private double m_dTimeBetweenSamples;

	[global::System.NonSerialized]
	private SignalReader.FileFormat m_fileFormat;

	/// <summary>
	/// Holds either the worker Thread or the DispatcherTimer, depending on m_threadTypeInUse.
	/// Non-null means playback is running; both stop paths reset it to null.
	/// </summary>
	[global::System.NonSerialized]
	private object m_readThread;

	/// <summary>
	/// Timer interval converted to ticks (100 ns units), so 10 ms becomes 100,000 ticks; a read
	/// happens only when more than this has elapsed since m_long_prevNow.
	/// </summary>
	[global::System.NonSerialized]
	private long m_long_timerInterval;

	/// <summary>
	/// Count of sample frames delivered since start. It is subtracted from the elapsed-time target
	/// so each tick reads only the frames still owed, and it is also the basis for event
	/// timestamps.
	/// </summary>
	[global::System.NonSerialized]
	private long m_int64_totalOutputSamplesComputedEver;

	[global::System.NonSerialized]
	private long m_long_timeStarted;

	[global::System.NonSerialized]
	private long m_long_prevNow;

	[global::System.NonSerialized]
	private long m_long_now;

	internal bool m_loopPlayback;

	[global::System.NonSerialized]
	internal bool m_isLicensed;

	internal int m_SignalChannels;

	internal int m_BitsPerSample;

	internal int m_SamplingRate;

	[global::System.NonSerialized]
	internal long m_FileSize;

	[global::System.NonSerialized]
	internal long m_SamplesInFile;

	internal bool m_isDesignMode;

	internal ThreadType m_threadTypeInUse;

	[global::System.NonSerialized]
	internal volatile bool m_bAbortThread = true;

	[global::System.NonSerialized]
	private volatile int m_int32_licStatus = int.MinValue;

	[global::System.NonSerialized]
	private object licStatusSync = new object();

	/// <summary>
	/// Multiplier applied to every decoded sample value before it is handed to listeners.
	/// </summary>
	internal double m_dFactor = 1.0;

	[global::System.NonSerialized]
	internal string m_filepath = "";

	internal uint m_timerInterval = 10u;

	[global::System.NonSerialized]
	internal byte[] validationInfo = rrtyu.idenr();

	/// <summary>
	/// Maps each target passed to AddEventHandlers to its five delegates, kept in the order data,
	/// started, stopped, end of file, marker. RemoveEventHandlers depends on that order.
	/// </summary>
	private System.Collections.Generic.Dictionary<object, System.Collections.Generic.List<System.Delegate>> m_eventHandlers = new System.Collections.Generic.Dictionary<object, System.Collections.Generic.List<System.Delegate>>();

	internal static string s_applicationName = string.Empty;

	/// <summary>
	/// Static, so a new application name forces every engine instance to re-run validation on its
	/// next CheckLicense call.
	/// </summary>
	internal static bool s_licenseCheckPending = false;

	private static readonly object s_applicationNameSync = new object();

	[Description("New data generated.")]
	public event DataGeneratedEventHandler DataGenerated
	{
		// Lock-free subscription: the combined delegate is swapped in with CompareExchange, and
		// the loop retries if another thread changed the field in between, so concurrent adds and
		// removes are not lost. The other four events use the same pattern.
		add
		{
			DataGeneratedEventHandler dataGeneratedEventHandler = m_dataGenerated;
			DataGeneratedEventHandler dataGeneratedEventHandler2;
			do
			{
				dataGeneratedEventHandler2 = dataGeneratedEventHandler;
				DataGeneratedEventHandler value2 = (DataGeneratedEventHandler)(object)global::System.Delegate.Combine((global::System.Delegate)dataGeneratedEventHandler2, (global::System.Delegate)value);
				dataGeneratedEventHandler = global::System.Threading.Interlocked.CompareExchange<DataGeneratedEventHandler>(ref m_dataGenerated, value2, dataGeneratedEventHandler2);
			}
			while ((object)dataGeneratedEventHandler != dataGeneratedEventHandler2);
		}
		// Same compare-and-swap retry as add, using Delegate.Remove; removing a handler that is
		// not subscribed leaves the field unchanged.
		remove
		{
			DataGeneratedEventHandler dataGeneratedEventHandler = m_dataGenerated;
			DataGeneratedEventHandler dataGeneratedEventHandler2;
			do
			{
				dataGeneratedEventHandler2 = dataGeneratedEventHandler;
				DataGeneratedEventHandler value2 = (DataGeneratedEventHandler)(object)global::System.Delegate.Remove((global::System.Delegate)dataGeneratedEventHandler2, (global::System.Delegate)value);
				dataGeneratedEventHandler = global::System.Threading.Interlocked.CompareExchange<DataGeneratedEventHandler>(ref m_dataGenerated, value2, dataGeneratedEventHandler2);
			}
			while ((object)dataGeneratedEventHandler != dataGeneratedEventHandler2);
		}
	}

	[Description("Marker read.")]
	public event MarkerReadEventHandler MarkerRead
	{
		add
		{
			MarkerReadEventHandler markerReadEventHandler = m_markerRead;
			MarkerReadEventHandler markerReadEventHandler2;
			do
			{
				markerReadEventHandler2 = markerReadEventHandler;
				MarkerReadEventHandler value2 = (MarkerReadEventHandler)(object)global::System.Delegate.Combine((global::System.Delegate)markerReadEventHandler2, (global::System.Delegate)value);
				markerReadEventHandler = global::System.Threading.Interlocked.CompareExchange<MarkerReadEventHandler>(ref m_markerRead, value2, markerReadEventHandler2);
			}
			while ((object)markerReadEventHandler != markerReadEventHandler2);
		}
		remove
		{
			MarkerReadEventHandler markerReadEventHandler = m_markerRead;
			MarkerReadEventHandler markerReadEventHandler2;
			do
			{
				markerReadEventHandler2 = markerReadEventHandler;
				MarkerReadEventHandler value2 = (MarkerReadEventHandler)(object)global::System.Delegate.Remove((global::System.Delegate)markerReadEventHandler2, (global::System.Delegate)value);
				markerReadEventHandler = global::System.Threading.Interlocked.CompareExchange<MarkerReadEventHandler>(ref m_markerRead, value2, markerReadEventHandler2);
			}
			while ((object)markerReadEventHandler != markerReadEventHandler2);
		}
	}

	[Description("Signal reader has been started.")]
	public event StartedEventHandler Started
	{
		add
		{
			StartedEventHandler startedEventHandler = m_started;
			StartedEventHandler startedEventHandler2;
			do
			{
				startedEventHandler2 = startedEventHandler;
				StartedEventHandler value2 = (StartedEventHandler)(object)global::System.Delegate.Combine((global::System.Delegate)startedEventHandler2, (global::System.Delegate)value);
				startedEventHandler = global::System.Threading.Interlocked.CompareExchange<StartedEventHandler>(ref m_started, value2, startedEventHandler2);
			}
			while ((object)startedEventHandler != startedEventHandler2);
		}
		remove
		{
			StartedEventHandler startedEventHandler = m_started;
			StartedEventHandler startedEventHandler2;
			do
			{
				startedEventHandler2 = startedEventHandler;
				StartedEventHandler value2 = (StartedEventHandler)(object)global::System.Delegate.Remove((global::System.Delegate)startedEventHandler2, (global::System.Delegate)value);
				startedEventHandler = global::System.Threading.Interlocked.CompareExchange<StartedEventHandler>(ref m_started, value2, startedEventHandler2);
			}
			while ((object)startedEventHandler != startedEventHandler2);
		}
	}

	[Description("Signal reader has stopped.")]
	public event StoppedEventHandler Stopped
	{
		add
		{
			StoppedEventHandler stoppedEventHandler = m_stopped;
			StoppedEventHandler stoppedEventHandler2;
			do
			{
				stoppedEventHandler2 = stoppedEventHandler;
				StoppedEventHandler value2 = (StoppedEventHandler)(object)global::System.Delegate.Combine((global::System.Delegate)stoppedEventHandler2, (global::System.Delegate)value);
				stoppedEventHandler = global::System.Threading.Interlocked.CompareExchange<StoppedEventHandler>(ref m_stopped, value2, stoppedEventHandler2);
			}
			while ((object)stoppedEventHandler != stoppedEventHandler2);
		}
		remove
		{
			StoppedEventHandler stoppedEventHandler = m_stopped;
			StoppedEventHandler stoppedEventHandler2;
			do
			{
				stoppedEventHandler2 = stoppedEventHandler;
				StoppedEventHandler value2 = (StoppedEventHandler)(object)global::System.Delegate.Remove((global::System.Delegate)stoppedEventHandler2, (global::System.Delegate)value);
				stoppedEventHandler = global::System.Threading.Interlocked.CompareExchange<StoppedEventHandler>(ref m_stopped, value2, stoppedEventHandler2);
			}
			while ((object)stoppedEventHandler != stoppedEventHandler2);
		}
	}

	[Description("End of file has been reached.")]
	public event EndOfFileEventHandler EndOfFile
	{
		add
		{
			EndOfFileEventHandler endOfFileEventHandler = m_endOfFile;
			EndOfFileEventHandler endOfFileEventHandler2;
			do
			{
				endOfFileEventHandler2 = endOfFileEventHandler;
				EndOfFileEventHandler value2 = (EndOfFileEventHandler)(object)global::System.Delegate.Combine((global::System.Delegate)endOfFileEventHandler2, (global::System.Delegate)value);
				endOfFileEventHandler = global::System.Threading.Interlocked.CompareExchange<EndOfFileEventHandler>(ref m_endOfFile, value2, endOfFileEventHandler2);
			}
			while ((object)endOfFileEventHandler != endOfFileEventHandler2);
		}
		remove
		{
			EndOfFileEventHandler endOfFileEventHandler = m_endOfFile;
			EndOfFileEventHandler endOfFileEventHandler2;
			do
			{
				endOfFileEventHandler2 = endOfFileEventHandler;
				EndOfFileEventHandler value2 = (EndOfFileEventHandler)(object)global::System.Delegate.Remove((global::System.Delegate)endOfFileEventHandler2, (global::System.Delegate)value);
				endOfFileEventHandler = global::System.Threading.Interlocked.CompareExchange<EndOfFileEventHandler>(ref m_endOfFile, value2, endOfFileEventHandler2);
			}
			while ((object)endOfFileEventHandler != endOfFileEventHandler2);
		}
	}

	[Description("Filter string for file open dialog.")]
	public static string FileDialogFilter
	{
		get
		{
			return rrtza.idezd(32364);
		}
	}

	/// <summary>
	/// Accepts null or empty without any check; any other name must pass
	/// LicenseChecker.IsDeployable or an ArgumentException is thrown and the stored name stays as
	/// it was. The lock keeps the name and the pending flag consistent when callers race.
	/// </summary>
	public static void SetApplicationName(string value)
	{
		lock (s_applicationNameSync)
		{
			if (!string.IsNullOrEmpty(value) && !LicenseChecker.IsDeployable(value))
			{
				throw new ArgumentException(rrtza.idezd(31763));
			}
			s_applicationName = value;
			s_licenseCheckPending = true;
		}
	}

	public SignalReaderEngine()
	{
		CustomWeakEventManager.AddListener(this);
	}

	~SignalReaderEngine()
	{
		CustomWeakEventManager.RemoveListener(this);
	}

	/// <summary>
	/// Copies Data1 from the incoming CustomDataEventArgs into the licence status, under the same
	/// lock CheckLicense uses, and always reports the event as handled.
	/// </summary>
	bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
	{
		CustomDataEventArgs customDataEventArgs = e as CustomDataEventArgs;
		lock (licStatusSync)
		{
			m_int32_licStatus = (int)customDataEventArgs.Data1;
		}
		return true;
	}

	[Category("Signal reader")]
	[Description("Sampling frequency. The number of output points calculated per second.")]
	public int SamplingFrequency
	{
		get
		{
			return (int)m_SamplingRate;
		}
	}

	[Category("Signal reader")]
	[Description("Channel count.")]
	public int Channels
	{
		get
		{
			return (int)m_SignalChannels;
		}
	}

	[Category("Signal reader")]
	public long SamplesInFile
	{
		get
		{
			return m_SamplesInFile;
		}
	}

	[Category("Signal reader")]
	[Description("File size in bytes.")]
	public long FileSize
	{
		get
		{
			return m_FileSize;
		}
	}

	[Category("Signal reader")]
	[Description("Bits per sample.")]
	public int BitsPerSample
	{
		get
		{
			return (int)m_BitsPerSample;
		}
	}

	/// <summary>
	/// Runs on the dispatcher thread in timer mode, so every event it raises arrives on that
	/// thread. On each tick it either finishes a requested stop or reads the frames that are now
	/// due.
	/// </summary>
	private void SignalReaderTimerTickerHandlerRealtimev9(object sender, EventArgs e)
	{
		if (m_bAbortThread)
		{
			// Stop path: stopping the timer, unhooking the handler and clearing m_readThread lets
			// StartSignalReader start again. Stopped is raised only after the file is closed.
			DispatcherTimer dispatcherTimer = sender as DispatcherTimer;
			if (dispatcherTimer != null)
			{
				dispatcherTimer.Stop();
				dispatcherTimer.Tick -= SignalReaderTimerTickerHandlerRealtimev9;
				m_readThread = null;
				CloseFile();
				if (m_stopped != null)
				{
					m_stopped();
				}
			}
		}
		else
		{
			m_long_now = DateTime.Now.Ticks;
			if (m_long_now - m_long_prevNow > m_long_timerInterval)
			{
				// Frames due = elapsed seconds × sampling rate − frames already delivered. For
				// example, at 1000 Hz, 0.05 s after start with 30 frames sent, 50 − 30 = 20 frames
				// are read.
				int sampleAmountToRead4 = (int)((long)((new TimeSpan(m_long_now - m_long_timeStarted).TotalSeconds) * m_SamplingRate) - m_int64_totalOutputSamplesComputedEver);
				double[][] values = new double[Channels][];
				int iColumnCount = 0;
				int markerValue = 0;
				// The loop advances by however many frames each read produced. A marker read
				// yields zero frames, so the loop repeats and can deliver the samples that follow
				// the marker in the same tick.
				for (int i = 0; i < sampleAmountToRead4; i += iColumnCount)
				{
					SignalReader.ReadSampleBundlesStatus status ;
					if (m_fileFormat == SignalReader.FileFormat.Wav)
					{
						status = ReadSampleBundlesWav(sampleAmountToRead4, ref values, out iColumnCount, out markerValue);
					}
					else
					{
						status = ReadSampleBundlesBinary(sampleAmountToRead4, ref values, out iColumnCount, out markerValue);
					}
					if (iColumnCount > 0)
					{
						AddData(values, true);
						m_int64_totalOutputSamplesComputedEver += iColumnCount;
					}
					if (status == SignalReader.ReadSampleBundlesStatus.Marker)
					{
						if (m_markerRead != null)
						{
							// Timestamp is (frames delivered + 1) / sampling rate; with 499 frames
							// at 1000 Hz the marker is stamped 0.5 s.
							m_markerRead(new MarkerReadEventArgs(markerValue, (m_int64_totalOutputSamplesComputedEver + 1) * m_dTimeBetweenSamples));
						}
					}
					else if (status == SignalReader.ReadSampleBundlesStatus.SamplesPartiallyReadEndOfFile)
					{
						if (m_endOfFile != null)
						{
							m_endOfFile();
						}
						// Looping rewinds to the first sample byte: 12 for the binary formats (an
						// int plus a double of header) and 44 for the canonical WAV header.
						// Otherwise the stop flag is set and the next tick shuts the timer down.
						if (m_loopPlayback)
						{
							if (m_fileFormat == SignalReader.FileFormat.Sid)
							{
								m_binaryFileInput.BaseStream.Position = 12L;
							}
							else if (m_fileFormat == SignalReader.FileFormat.Ssd)
							{
								m_binaryFileInput.BaseStream.Position = 12L;
							}
							else if (m_fileFormat == SignalReader.FileFormat.Wav)
							{
								m_binaryFileInput.BaseStream.Position = 44L;
							}
						}
						else
						{
							m_bAbortThread = true;
						}
						break;
					}
				}
				m_long_prevNow = m_long_now;
			}
		}
	}

	/// <summary>
	/// Does nothing if playback is already running. It opens the file only if none is open and
	/// closes it again when OpenFile returns any non-zero result. The stop flag is cleared before
	/// the thread or timer starts, so their loops do not exit immediately.
	/// </summary>
	internal void StartSignalReader()
	{
		if (m_readThread != null)
		{
			return;
		}
		if (m_binaryFileInput == null && OpenFile() != 0)
		{
			CloseFile();
			return;
		}
		m_bAbortThread = false;
		switch (m_threadTypeInUse)
		{
		case ThreadType.Thread:
		{
			Thread thread = new Thread(SignalReaderThreadRealtimev9);
			thread.Name = rrtza.idezd(31096);
			m_readThread = thread;
			thread.Start();
			break;
		}
		case ThreadType.Timer:
			StartTimerOnly();
			break;
		}
	}

	/// <summary>
	/// Resets the timing state and installs a first-tick handler. The DispatcherTimer ticks on the
	/// dispatcher of the thread that calls this, and an interval of 0 is raised to 1 ms.
	/// </summary>
	private void StartTimerOnly()
	{
		m_long_timeStarted = DateTime.Now.Ticks;
		m_long_timerInterval = TimeSpan.FromMilliseconds(m_timerInterval).Ticks;
		m_long_prevNow = m_long_timeStarted;
		m_dTimeBetweenSamples = 1.0 / m_SamplingRate;
		m_int64_totalOutputSamplesComputedEver = 0L;
		DispatcherTimer dispatcherTimer = new DispatcherTimer();
		dispatcherTimer.Tick += SignalReader_FirstTimerTickHandlerTimerOnly;
		if (m_timerInterval < 1u)
		{
			dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 1);
		}
		else
		{
			dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)m_timerInterval);
		}
		m_readThread = dispatcherTimer;
		dispatcherTimer.Start();
	}

	/// <summary>
	/// Worker-thread playback loop. Started, DataGenerated, MarkerRead, EndOfFile and Stopped are
	/// all raised on this worker thread, not the caller's. It polls every millisecond and reads
	/// whenever more than the timer interval has passed.
	/// </summary>
	private void SignalReaderThreadRealtimev9()
	{
		if (m_started != null)
		{
			m_started(new StartedEventArgs(m_SamplingRate, m_BitsPerSample, m_SignalChannels));
		}
		m_long_timeStarted = DateTime.Now.Ticks;
		m_long_timerInterval = TimeSpan.FromMilliseconds(m_timerInterval).Ticks;
		m_long_prevNow = m_long_timeStarted;
		m_dTimeBetweenSamples = 1.0 / m_SamplingRate;
		m_int64_totalOutputSamplesComputedEver = 0L;
		int sampleAmountToRead = 0;
		double[][] values = null;
		int iColumnCount = 0;
		int markerValue = 0;
		int markerType = 0;
		string framingExceptionMessage = "";
		while (!m_bAbortThread)
		{
			m_long_now = DateTime.Now.Ticks;
			if (m_long_now - m_long_prevNow > m_long_timerInterval)
			{
				// Same frames-due formula as the timer handler: elapsed time × sampling rate minus
				// frames already sent.
				sampleAmountToRead = (int)((long)((new TimeSpan(m_long_now - m_long_timeStarted).TotalSeconds) * m_SamplingRate) - m_int64_totalOutputSamplesComputedEver);
				values = new double[Channels][];
				iColumnCount = 0;
				// markerType receives the frame count written by each read and is added to
				// iColumnCount, so the inner loop keeps reading until the frames due have been
				// delivered or a stop is requested.
				while (iColumnCount < sampleAmountToRead && !m_bAbortThread)
				{
					markerType = 0;
					SignalReader.ReadSampleBundlesStatus status;
					if (m_fileFormat == SignalReader.FileFormat.Wav)
					{
						status = ReadSampleBundlesWav(sampleAmountToRead, ref values, out markerType, out markerValue);
					}
					else
					{
						status = ReadSampleBundlesBinary(sampleAmountToRead, ref values, out markerType, out markerValue);
					}
					iColumnCount += markerType;
					if (markerType > 0)
					{
						AddData(values, false);
						m_int64_totalOutputSamplesComputedEver += markerType;
					}
					if (status == SignalReader.ReadSampleBundlesStatus.Marker)
					{
						if (m_markerRead != null)
						{
							m_markerRead(new MarkerReadEventArgs(markerValue, (m_int64_totalOutputSamplesComputedEver + 1) * m_dTimeBetweenSamples));
						}
						// After a marker, reading continues in the same tick so the following
						// samples are not delayed to the next interval.
						continue;
					}
					if (status == SignalReader.ReadSampleBundlesStatus.SamplesPartiallyReadEndOfFile)
					{
						if (m_endOfFile != null)
						{
							m_endOfFile();
						}
						if (!m_loopPlayback)
						{
							m_bAbortThread = true;
						}
						else if (m_fileFormat == SignalReader.FileFormat.Sid)
						{
							m_binaryFileInput.BaseStream.Position = 12L;
						}
						else if (m_fileFormat == SignalReader.FileFormat.Ssd)
						{
							m_binaryFileInput.BaseStream.Position = 12L;
						}
						else if (m_fileFormat == SignalReader.FileFormat.Wav)
						{
							m_binaryFileInput.BaseStream.Position = 44L;
						}
						break;
					}
					if (framingExceptionMessage.Length > 0)
					{
						m_bAbortThread = true;
						break;
					}
				}
				m_long_prevNow = m_long_now;
			}
			Thread.Sleep(1);
		}
		// Cleanup runs on the worker thread after the loop exits: clearing m_readThread first
		// allows a new start, and Stopped follows CloseFile.
		m_readThread = null;
		CloseFile();
		if (m_stopped != null)
		{
			m_stopped();
		}
	}

	/// <summary>
	/// Both branches raise DataGenerated with the same arguments, timestamped at (frames delivered
	/// + 1) / sampling rate. Callers add the block's frame count to the total only after this call,
	/// so the timestamp reflects the count before the block.
	/// </summary>
	private void AddData(double[][] values, bool bIsAllData)
	{
		if (bIsAllData)
		{
			if (m_dataGenerated != null)
			{
				m_dataGenerated(new DataGeneratedEventArgs(values, (m_int64_totalOutputSamplesComputedEver + 1) * m_dTimeBetweenSamples, DataGeneratedStatus.Ok));
				return;
			}
		}
		else if (m_dataGenerated != null)
		{
			m_dataGenerated(new DataGeneratedEventArgs(values, (m_int64_totalOutputSamplesComputedEver + 1) * m_dTimeBetweenSamples, DataGeneratedStatus.Ok));
		}
	}

	/// <summary>
	/// The first tick swaps itself for the steady handler, raises Started on the dispatcher thread,
	/// and then processes this tick straight away so the first read is not delayed by a full
	/// interval.
	/// </summary>
	private void SignalReader_FirstTimerTickHandlerTimerOnly(object sender, System.EventArgs e)
	{
		DispatcherTimer dispatcherTimer = sender as DispatcherTimer;
		if (dispatcherTimer != null)
		{
			dispatcherTimer.Tick -= SignalReader_FirstTimerTickHandlerTimerOnly;
			dispatcherTimer.Tick += SignalReaderTimerTickerHandlerRealtimev9;
			if (m_started != null)
			{
				m_started(new StartedEventArgs(m_SamplingRate, m_BitsPerSample, m_SignalChannels));
			}
			SignalReaderTimerTickerHandlerRealtimev9(sender, e);
		}
	}

	/// <summary>
	/// Returns the cached result unless the instance has never been licensed or a new application
	/// name is pending. Otherwise it loads the public key from an embedded resource and runs
	/// LicenseChecker.Validate, which may update validationInfo. Any exception leaves customLicense
	/// null, so the instance counts as unlicensed. licStatus starts with the cached status and is
	/// overwritten only when Validate runs.
	/// </summary>
	internal bool CheckLicense(object target, out int licStatus)
	{
		licStatus = m_int32_licStatus;
		if (!m_isLicensed || s_licenseCheckPending)
		{
			bool designMode = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
			CustomLicense customLicense = null;
			try
			{
				string manifestResourceStreamName = rrtyu.idenq + rrtza.idezd(30926);
				byte[] publicKeyData;
				using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(manifestResourceStreamName))
				{
					using (BinaryReader binaryReader = new BinaryReader(stream))
					{
						publicKeyData = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
					}
				}
				customLicense = LicenseChecker.Validate(target.GetType(), new LicenseInstance(target, s_applicationName, designMode), publicKeyData, out licStatus, out var _, ref validationInfo, null, false);
				lock (licStatusSync)
				{
					m_int32_licStatus = licStatus;
				}
			}
			catch
			{
			}
			s_licenseCheckPending = false;
			m_isLicensed = customLicense != null;
		}
		return m_isLicensed;
	}

	/// <summary>
	/// Safe to call repeatedly; nulling the reader lets StartSignalReader and OpenFile detect that
	/// no file is open.
	/// </summary>
	private void CloseFile()
	{
		if (m_binaryFileInput != null)
		{
			m_binaryFileInput.Close();
			m_binaryFileInput = null;
		}
	}

	/// <summary>
	/// Refuses while playback runs, then resets all format fields so a failed open never leaves
	/// stale values. The format is chosen by the lower-cased file extension, and any non-OK outcome
	/// closes the file again.
	/// </summary>
	internal SignalReader.OpenResult OpenFile()
	{
		if (m_readThread != null)
		{
			return SignalReader.OpenResult.SignalReaderRunning;
		}
		SignalReader.OpenResult result = SignalReader.OpenResult.OK;
		CloseFile();
		m_BitsPerSample = 0;
		m_SignalChannels = 0;
		m_SamplingRate = 0;
		m_FileSize = 0L;
		m_SamplesInFile = 0L;
		try
		{
			m_binaryFileInput = new BinaryReader(new FileStream(m_filepath, FileMode.Open, FileAccess.Read));
		}
		catch
		{
			m_binaryFileInput = null;
			return SignalReader.OpenResult.FileNotAccessible;
		}
		string text = Path.GetExtension(m_filepath).ToLower();
		m_FileSize = m_binaryFileInput.BaseStream.Length;
		if (text == rrtza.idezd(30739))
		{
			m_fileFormat = SignalReader.FileFormat.Wav;
			if (ReadWavHeader() == SignalReader.WavHeaderReadResult.InvalidWavFormat)
			{
				result = SignalReader.OpenResult.UnknownWaveFormat;
			}
		}
		else if (text == rrtza.idezd(30054))
		{
			m_fileFormat = SignalReader.FileFormat.Sid;
			m_BitsPerSample = 32;
			ReadBinaryHeader();
			// ReadBinaryHeader leaves channels and rate at zero when the header is short or out of
			// range, which this check reports as UnknownWaveFormat.
			if (m_SignalChannels <= 0 || m_SamplingRate <= 0)
			{
				result = SignalReader.OpenResult.UnknownWaveFormat;
			}
		}
		else if (text == rrtza.idezd(30061))
		{
			m_fileFormat = SignalReader.FileFormat.Ssd;
			m_BitsPerSample = 32;
			ReadBinaryHeader();
			if (m_SignalChannels <= 0 || m_SamplingRate <= 0)
			{
				result = SignalReader.OpenResult.UnknownWaveFormat;
			}
		}
		else
		{
			result = SignalReader.OpenResult.UnknownExtension;
		}
		if (result != 0)
		{
			CloseFile();
		}
		return result;
	}

	/// <summary>
	/// Marshals the format block that starts at byte 20 into WavInfo and accepts only PCM (audio
	/// format 1) with 8 or 16 bits. Sample data is assumed to begin at byte 44. Example: a
	/// 1,000,044-byte stereo 16-bit file gives 1,000,000 / 4 = 250,000 frames.
	/// </summary>
	private SignalReader.WavHeaderReadResult ReadWavHeader()
	{
		m_binaryFileInput.BaseStream.Position = 0L;
		m_binaryFileInput.BaseStream.Position = 20L;
		int wavInfoSize = Marshal.SizeOf(typeof(SignalReader.WavInfo));
		byte[] wavInfoBytes = m_binaryFileInput.ReadBytes(wavInfoSize);
		if (wavInfoBytes.Length < wavInfoSize)
		{
			return SignalReader.WavHeaderReadResult.InvalidWavFormat;
		}
		// The byte array is pinned so PtrToStructure can read it through a raw address; the handle
		// is freed at once.
		GCHandle gCHandle = GCHandle.Alloc(wavInfoBytes, GCHandleType.Pinned);
		SignalReader.WavInfo wavInfo = (SignalReader.WavInfo)Marshal.PtrToStructure(gCHandle.AddrOfPinnedObject(), typeof(SignalReader.WavInfo));
		gCHandle.Free();
		if (wavInfo.sAudioFormat != 1)
		{
			return SignalReader.WavHeaderReadResult.InvalidWavFormat;
		}
		if (wavInfo.sChannels <= 0 || wavInfo.iSampleRate <= 0 || (wavInfo.sBitsPerSample != 8 && wavInfo.sBitsPerSample != 16))
		{
			return SignalReader.WavHeaderReadResult.InvalidWavFormat;
		}
		m_SignalChannels = wavInfo.sChannels;
		m_SamplingRate = wavInfo.iSampleRate;
		m_BitsPerSample = wavInfo.sBitsPerSample;
		m_binaryFileInput.BaseStream.Position = 44L;
		m_SamplesInFile = (m_FileSize - m_binaryFileInput.BaseStream.Position) / (m_SignalChannels * m_BitsPerSample / 8);
		return SignalReader.WavHeaderReadResult.OK;
	}

	/// <summary>
	/// Header is an Int32 channel count followed by a double sampling rate, which is rounded.
	/// Leaving early keeps channels and rate at zero, which OpenFile treats as invalid.
	/// </summary>
	private void ReadBinaryHeader()
	{
		m_binaryFileInput.BaseStream.Position = 0L;
		if (m_binaryFileInput.BaseStream.Length < sizeof(int) + sizeof(double))
		{
			return;
		}
		int channels = m_binaryFileInput.ReadInt32();
		double samplingRate = Math.Round(m_binaryFileInput.ReadDouble());
		// Capping channels at int.MaxValue / 4 keeps the channels × 4 byte frame size from
		// overflowing; the rate range guarantees the int cast fits.
		if (channels <= 0 || channels > int.MaxValue / 4 || !(samplingRate >= 1.0 && samplingRate <= int.MaxValue))
		{
			return;
		}
		m_SignalChannels = channels;
		m_SamplingRate = (int)samplingRate;
		m_SamplesInFile = (m_FileSize - m_binaryFileInput.BaseStream.Position) / (m_SignalChannels * 4);
	}

	/// <summary>
	/// Reads 4-byte little-endian Int32 samples interleaved by channel. A word from 2147483392 up
	/// to int.MaxValue is a marker whose low byte is its value. A marker at the start of the block
	/// consumes only its 4 bytes and returns Marker with no frames. A marker later in the block
	/// rewinds the stream to it, trims the arrays to the complete frames written, and returns
	/// SamplesPartiallyReadMarkerNext, so the next call reports the marker.
	/// </summary>
	private SignalReader.ReadSampleBundlesStatus ReadSampleBundlesBinary(int samplesToRead, ref double[][] waveformData, out int writtenSamples, out int markerValue)
	{
		long position = m_binaryFileInput.BaseStream.Position;
		for (int i = 0; i < Channels; i++)
		{
			waveformData[i] = new double[samplesToRead];
		}
		bool flag = false;
		writtenSamples = 0;
		int num = Channels * 4 * samplesToRead;
		byte[] array = new byte[num];
		// A short read means the end of file was reached; it becomes SamplesPartiallyReadEndOfFile
		// only when no marker was found in this block.
		int num2 = m_binaryFileInput.Read(array, 0, num);
		if (num2 < num)
		{
			flag = true;
		}
		int num3 = 4;
		int num4 = num2 / num3;
		int num5 = 0;
		int value = 0;
		int num6 = 0;
		markerValue = 0;
		int num7 = 0;
		SignalReader.ReadSampleBundlesStatus result = SignalReader.ReadSampleBundlesStatus.AllSamplesRead;
		for (int i = 0; i < num4; i++)
		{
			num5 = i * num3;
			value = BitConverter.ToInt32(array, num5);
			if (value <= int.MaxValue && value >= 2147483392)
			{
				if (num5 == 0)
				{
					result = SignalReader.ReadSampleBundlesStatus.Marker;
					num6 = value & 0xFF;
					markerValue = num6;
					m_binaryFileInput.BaseStream.Position = position + num3;
					break;
				}
				result = SignalReader.ReadSampleBundlesStatus.SamplesPartiallyReadMarkerNext;
				m_binaryFileInput.BaseStream.Position = position + num5;
				for (int j = 0; j < Channels; j++)
				{
					System.Array.Resize<double>(ref waveformData[j], writtenSamples);
				}
				break;
			}
			// num7 walks the channels of one interleaved frame, and writtenSamples counts
			// completed frames.
			waveformData[num7][writtenSamples] = (double)value * m_dFactor;
			num7++;
			if (num7 >= Channels)
			{
				num7 = 0;
				writtenSamples++;
			}
		}
		if (result == SignalReader.ReadSampleBundlesStatus.AllSamplesRead)
		{
			if (writtenSamples < samplesToRead)
			{
				for (int k = 0; k < Channels; k++)
				{
					System.Array.Resize<double>(ref waveformData[k], writtenSamples);
				}
			}
			if (flag)
			{
				result = SignalReader.ReadSampleBundlesStatus.SamplesPartiallyReadEndOfFile;
			}
		}
		return result;
	}

	/// <summary>
	/// Decodes interleaved PCM: 8-bit samples are unsigned and centred by subtracting 128 (for
	/// example, a byte of 200 becomes 72), and 16-bit samples are signed little-endian. Both are
	/// multiplied by m_dFactor. Arrays are trimmed only on a short read, which is also the only
	/// case reported as end of file.
	/// </summary>
	private SignalReader.ReadSampleBundlesStatus ReadSampleBundlesWav(int samplesToRead, ref double[][] waveformData, out int writtenSamples, out int markerValue)
	{
		markerValue = 0;
		bool flag = false;
		writtenSamples = 0;
		for (int i = 0; i < Channels; i++)
		{
			waveformData[i] = new double[samplesToRead];
		}
		int num = (int)(m_BitsPerSample / 8);
		int num2 = Channels * num * samplesToRead;
		byte[] array = new byte[num2];
		int num3 = m_binaryFileInput.Read(array, 0, num2);
		if (num3 < num2)
		{
			flag = true;
		}
		int num4 = 0;
		if (num == 1)
		{
			for (int i = 0; i < num3; i += num)
			{
				waveformData[num4][writtenSamples] = (double)(array[i] - 128) * m_dFactor;
				num4++;
				if (num4 >= Channels)
				{
					num4 = 0;
					writtenSamples++;
				}
			}
		}
		else if (num == 2)
		{
			short value = 0;
			for (int i = 0; i < num3; i += num)
			{
				value = BitConverter.ToInt16(array, i);
				waveformData[num4][writtenSamples] = (double)value * m_dFactor;
				num4++;
				if (num4 >= Channels)
				{
					num4 = 0;
					writtenSamples++;
				}
			}
		}
		if (flag)
		{
			if (writtenSamples < samplesToRead)
			{
				for (int j = 0; j < Channels; j++)
				{
					System.Array.Resize<double>(ref waveformData[j], writtenSamples);
				}
			}
			return SignalReader.ReadSampleBundlesStatus.SamplesPartiallyReadEndOfFile;
		}
		return SignalReader.ReadSampleBundlesStatus.AllSamplesRead;
	}

	/// <summary>
	/// Decodes a whole file in one pass for display: it gates on CheckLicense and the validation
	/// flag, opens the file, reads every frame in blocks split at markers, and joins the blocks per
	/// channel. The file is always closed before returning. preview stays null when no samples were
	/// decoded, and markers is empty when none were found.
	/// </summary>
	public SignalReader.OpenResult ReadFilePreview(string filepath, out int channels, out int sampleRate, out double[][] preview, out SignalReader.Marker[] markers)
    {
        preview = null;
        channels = 0;
        sampleRate = 0;
        markers = null;
        if (m_readThread != null)
            return SignalReader.OpenResult.SignalReaderRunning;
        CloseFile();
        m_filepath = filepath;

        // License check before decoding the file
        int licStatus;
        CheckLicense(this, out licStatus);
        if (!m_isLicensed || licStatus > 0 || validationInfo[ValidationInfoFlagIndex] == 0)
            return SignalReader.OpenResult.LicenseError;

        SignalReader.OpenResult openResult = OpenFile();
        if (openResult != SignalReader.OpenResult.OK)
        {
            CloseFile();
            return openResult;
        }

        channels = (int)Channels;
        sampleRate = (int)m_SamplingRate;

        long fileSamples = m_SamplesInFile;

        System.Collections.Generic.List<double[][]> blocks = new System.Collections.Generic.List<double[][]>();
        System.Collections.Generic.List<SignalReader.Marker> foundMarkers = new System.Collections.Generic.List<SignalReader.Marker>();

        int offset = 0;
        int markerValue = 0;
        while (offset < fileSamples)
        {
            int markerType = 0;
            // Requests all frames still left according to the header; reads stop early at each
            // marker and resume from there.
            int toRead = (int)fileSamples - offset;
            SignalReader.ReadSampleBundlesStatus status;
            double[][] tmp = new double[Channels][];

            if (m_fileFormat == SignalReader.FileFormat.Wav)
                status = ReadSampleBundlesWav(toRead, ref tmp, out markerType, out markerValue);
            else
                status = ReadSampleBundlesBinary(toRead, ref tmp, out markerType, out markerValue);

            offset += markerType;
            if (markerType > 0)
                blocks.Add(tmp);
            if (status == SignalReader.ReadSampleBundlesStatus.Marker)
            {
                SignalReader.Marker mark;
                mark.Type = markerValue;
                // Marker time is (frames so far + 1) / sampling rate; with 500 frames at 1000 Hz
                // it is 0.501 s.
                mark.TimeStamp = (double)(offset + 1) / (double)m_SamplingRate;
                foundMarkers.Add(mark);
            }
            if (status == SignalReader.ReadSampleBundlesStatus.SamplesPartiallyReadEndOfFile)
            {
                m_bAbortThread = true;
                break;
            }
        }

        int totalSamples = 0;
        foreach (var block in blocks)
        {
            if (block != null && block[0] != null)
                totalSamples += block[0].Length;
        }

        // Example: blocks of 300 and 200 frames produce 500-sample channel arrays, with the second
        // block copied starting at index 300.
        if (totalSamples > 0)
        {
            double[][] concatenated = new double[Channels][];
            for (int ch = 0; ch < Channels; ch++)
                concatenated[ch] = new double[totalSamples];

            int samplesDone = 0;
            foreach (var block in blocks)
            {
                int blockLen = block[0].Length;
                for (int ch = 0; ch < Channels; ch++)
                    System.Array.Copy(block[ch], 0, concatenated[ch], samplesDone, blockLen);
                samplesDone += blockLen;
            }
            preview = concatenated;
        }

        markers = foundMarkers.ToArray();
        CloseFile();
        return openResult;
    }


    public override string ToString()
    {
        return rrtza.idezd(29840);
    }

	/// <summary>
	/// Rejects a null target or a call with no handlers. Dictionary.Add throws if the same target
	/// is registered twice. Null entries in the list are harmless because combining or removing a
	/// null delegate leaves the event unchanged.
	/// </summary>
	public bool AddEventHandlers(object target, DataGeneratedEventHandler onDataGenerated, StartedEventHandler onStarted, StoppedEventHandler onStopped, EndOfFileEventHandler onEndOfFile, MarkerReadEventHandler onMarkerRead)
	{
		if (target == null)
		{
			return false;
		}
		if (onDataGenerated == null && onStarted == null && onStopped == null && onEndOfFile == null && onMarkerRead == null)
		{
			return false;
		}
		m_eventHandlers.Add(target, new System.Collections.Generic.List<System.Delegate>
		{
			onDataGenerated,
			onStarted,
			onStopped,
			onEndOfFile,
			onMarkerRead
		});
		DataGenerated += onDataGenerated;
		EndOfFile += onEndOfFile;
		MarkerRead += onMarkerRead;
		Started += onStarted;
		Stopped += onStopped;
		return true;
	}

	/// <summary>
	/// Unsubscribes the exact delegates stored for this target, reading them back by their list
	/// positions, and returns false if the target was never registered.
	/// </summary>
	public bool RemoveEventHandlers(object target)
	{
		if (m_eventHandlers.ContainsKey(target))
		{
			System.Collections.Generic.List<System.Delegate> list = m_eventHandlers[target];
			m_eventHandlers.Remove(target);
			DataGenerated -= list[0] as DataGeneratedEventHandler;
			Started -= list[1] as StartedEventHandler;
			Stopped -= list[2] as StoppedEventHandler;
			EndOfFile -= list[3] as EndOfFileEventHandler;
			MarkerRead -= list[4] as MarkerReadEventHandler;
			return true;
		}
		return false;
	}
    }
}

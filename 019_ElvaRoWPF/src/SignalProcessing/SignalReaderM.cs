/*
 * Reads sampled signal data from 8- or 16-bit PCM WAV, SID and SSD files, and either plays it back
 * in real time or loads the whole file at once. OpenFile parses the header into sampling
 * frequency, channel count, bit width and bundle count, and leaves a BinaryReader on the first
 * sample. StartMe then drives a background thread (ThreadLoop) or a DispatcherTimer. On each
 * output interval it reads as many bundles as the elapsed time requires and raises DataGenerated,
 * MarkerRead, EndOfFile and finally Stopped. SID and SSD reads stop at marker words, so markers
 * are reported between data chunks. ReadAllData uses the same decoders synchronously after a
 * license check and joins the chunks, while the license result and an error level shared with a
 * weak event listener are kept in fields.
 */
using System;
using System.Timers;
using System.Windows.Threading;
using System.Windows;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.IO;

using ElvaRo.Licensing;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Signal reader
    /// </summary>
    sealed internal class SignalReaderM : IWeakEventListener
    {
        /// <summary>
        /// Index into m_featureNumbers whose entry ReadAllData requires to be nonzero after license
        /// validation.
        /// </summary>
        internal const int FeatureNumberSignalTools = 14;

        /// <summary>
        /// Stores the static key that CheckLicense passes to LicenseChecker.Validate. A null or
        /// empty key is accepted without validation and clears the key. A non-empty key rejected by
        /// LicenseChecker.IsDeployable throws ArgumentException and leaves the previous key and
        /// flag untouched.
        /// </summary>
        public static void SetDeploymentKey(string deploymentKey)
        {
            // The lock makes the key and its change flag update together when several threads set
            // a key.
            lock (SetDeploymentKeyLock)
            {
                if (!string.IsNullOrEmpty(deploymentKey))
                {
                    //Allow only valid Deployment Keys
                    if (!LicenseChecker.IsDeployable(deploymentKey))
                    {
                        throw new ArgumentException("Only valid deployment license keys are accepted.");
                    }
                }
                DeploymentKey = deploymentKey;
                // Forces the next CheckLicense call to revalidate even if an earlier check
                // succeeded.
                HasDeploymentKeyChanged = true;
            }
        }

        [Description("Filter string for file open dialog.")]
        public static string FileFilterString
        {
            get
            {
                // Pipe-separated description and pattern pairs in the form file dialogs expect;
                // the extensions match the ones OpenFile accepts.
                return "All files (*.*)|*.*|Waveform file (*.wav)|*.wav|Sampled signal files (*.ssd)|*.ssd|Markered sampled data (*.sid)|*.sid";
            }
        }

        [System.NonSerialized]
        internal volatile bool m_bShouldReaderStop = true;
        [System.NonSerialized]
        private volatile int m_iAlfErrorLevel = Int32.MinValue;
        [System.NonSerialized]
        private BinaryReader m_binaryReader = null;
        [System.NonSerialized]
        private double m_dSampleInterval = 0.0;    //[s]
        [System.NonSerialized]
        private SignalReader.FileFormat m_fileFormat = SignalReader.FileFormat.Wav;
        [System.NonSerialized]
        private object m_generatingTimerOrThread = null;
        [System.NonSerialized]
        private long m_i64OutputIntervalTicks = 0;
        [System.NonSerialized]
        private long m_i64SamplesOutputtedTimerMode = 0;
        [System.NonSerialized]
        private long m_i64StartTicks = 0;
        [System.NonSerialized]
        private long m_i64TicksLastOutputted = 0;
        [System.NonSerialized]
        private long m_i64TicksNow = 0;
        [System.NonSerialized]
        private object m_alfErrorLevelLock = new object();
        [System.NonSerialized]
        internal bool m_bLicenseOk = false;
        internal const bool DefaultIsLooping = false;
        /// <summary>
        /// When true, reaching the end of the file rewinds to the first sample instead of stopping.
        /// </summary>
        internal bool m_bIsLooping;
        internal const bool DefaultThreadInvoking = false;
        internal const ThreadType DefaultThreadType = ThreadType.Thread;
        internal const double DefaultFactor = 1.0;
        /// <summary>
        /// Milliseconds between output passes.
        /// </summary>
        internal const uint DefaultOutputInterval = 10;
        internal const bool DefaultIsReaderEnabled = false;
        /// <summary>
        /// Multiplier applied to every decoded sample value.
        /// </summary>
        internal double m_dFactor = DefaultFactor;
        /// <summary>
        /// WAV files are decoded only at 8 or 16 bits; SID and SSD files set this to 32.
        /// </summary>
        internal int m_iBitsPerSample;
        internal int m_iChannelCount = 0;
        internal int m_iSamplingFrequency = 0;
        [System.NonSerialized]
        internal long m_lFileSize = 0;
        [System.NonSerialized]
        internal long m_lSampleBundleCount = 0;
        [System.NonSerialized]
        internal string m_strFileName = "";
        internal bool m_bThreadInvoking = false;
        internal ThreadType m_threadType = ThreadType.Thread;
        internal uint m_uiOutputInterval = DefaultOutputInterval;
        [System.NonSerialized]
        internal byte[] m_featureNumbers = StaticTools.CreateFeatureNumbersArray();

        #region Constructor and finalizer

        /// <summary>
        /// Registers with CustomWeakEventManager so that ReceiveWeakEvent can update the error
        /// level; the finalizer unregisters.
        /// </summary>
        public SignalReaderM()
        {
            CustomWeakEventManager.AddListener(this);
        }

        ~SignalReaderM()
        {
            CustomWeakEventManager.RemoveListener(this);
        }

        #endregion
        #region Public properties


        /// <summary>
        /// Parsed from the file header; zero until a file opens successfully.
        /// </summary>
        [Description("Sampling frequency. The number of output points calculated per second.")]
        [Category("Signal reader")]
        public int SamplingFrequency
        {
            get
            {
                return m_iSamplingFrequency;
            }
        }

        [Description("Channel count.")]
        [Category("Signal reader")]
        public int ChannelCount
        {
            get
            {
                return m_iChannelCount;
            }
        }

        /// <summary>
        /// Number of sample bundles in the file, that is, samples per channel.
        /// </summary>
        [Category("Signal reader")]
        public long Length
        {
            get
            {
                return m_lSampleBundleCount;
            }
        }

        [Description("File size in bytes.")]
        [Category("Signal reader")]
        public long FileSize
        {
            get
            {
                return m_lFileSize;
            }
        }

        [Description("Bits per sample.")]
        [Category("Signal reader")]
        public int BitsPerSample
        {
            get
            {
                return m_iBitsPerSample;
            }
        }

        #endregion

        /// <summary>
        /// Copies Data1 of the incoming CustomDataEventArgs into the error level under the lock and
        /// always reports the event as handled. CheckLicense returns this value as its starting
        /// error level.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            CustomDataEventArgs custom = e as CustomDataEventArgs;
            lock (m_alfErrorLevelLock)
            {
                m_iAlfErrorLevel = custom.Data1;
            }
            return true;
        }


        #region Timer delegates

        /// <summary>
        /// Regular timer handler, used after the first tick. When the stop flag is set it tears
        /// down: it stops and unhooks the timer, clears the running handle, closes the file and
        /// raises Stopped. Otherwise it emits the bundles due since the last pass. It runs on the
        /// dispatcher thread, so all timer-mode events arrive there.
        /// </summary>
        private void m_generatorTimer_Tick(object sender, EventArgs e)
        {
            if (m_bShouldReaderStop)
            {
                DispatcherTimer timer = sender as DispatcherTimer;
                if (timer != null)
                {
                    timer.Stop();
                    timer.Tick -= m_generatorTimer_Tick;
                    m_generatingTimerOrThread = null;

                    CloseFile();

                    if (Stopped != null)
                        Stopped();
                }
            }
            else
            {
                m_i64TicksNow = DateTime.Now.Ticks;
                // An output pass runs only when strictly more than the output interval has elapsed
                // since the previous pass.
                if (m_i64TicksNow - m_i64TicksLastOutputted > m_i64OutputIntervalTicks)
                {
                    // Total bundles that should have been output by now. For example, at 1000 Hz
                    // and 25 ms after start this is 25; with 15 already emitted, 10 are due in
                    // this pass.
                    long i64RequiredSamples = (long)(TimeSpan.FromTicks(
                        m_i64TicksNow - m_i64StartTicks).TotalSeconds * m_iSamplingFrequency);

                    int iSampleBundleCountToOutput = (int)(i64RequiredSamples - m_i64SamplesOutputtedTimerMode);

                    double[][] aSamples = new double[m_iChannelCount][];
                    int iSamplesReadInThisTick = 0;
                    int iMarkerType = 0;
                    // A reader call can return early at a marker or at end of file, so calls
                    // repeat until the due count is reached or end of file breaks out.
                    while (iSamplesReadInThisTick < iSampleBundleCountToOutput)
                    {
                        int bundlesRead = 0;
                        SignalReader.ReadSampleBundlesStatus status;
                        // Each call asks for the pass's full due count and puts new per-channel
                        // arrays into aSamples.
                        if (m_fileFormat == SignalReader.FileFormat.Wav)
                            status = ReadSampleBundlesFromWav(iSampleBundleCountToOutput, ref aSamples, out bundlesRead, out iMarkerType);
                        else
                            status = ReadSampleBundlesFromSid(iSampleBundleCountToOutput, ref aSamples, out bundlesRead, out iMarkerType);

                        iSamplesReadInThisTick += bundlesRead;

                        if (bundlesRead > 0)
                        {
                            // Raised before the counter advances, so the timestamp is that of the
                            // chunk's first bundle counted from one; the first chunk at 1000 Hz is
                            // stamped 0.001 s.
                            RaiseDataGeneratedEvent(aSamples, true);
                            m_i64SamplesOutputtedTimerMode += bundlesRead;
                        }

                        if (status == SignalReader.ReadSampleBundlesStatus.Marker)
                        {
                            // The marker time uses the bundles emitted before it, so a marker
                            // after 250 bundles at 1000 Hz is stamped 0.251 s.
                            if (MarkerRead != null)
                                MarkerRead(new MarkerReadEventArgs(iMarkerType, (m_i64SamplesOutputtedTimerMode + 1) * m_dSampleInterval));
                        }

                        if (status == SignalReader.ReadSampleBundlesStatus.SamplesPartiallyReadEndOfFile)
                        {
                            if (EndOfFile != null)
                                EndOfFile();
                            // Rewind offsets match the header sizes: 12 bytes for SID and SSD (the
                            // int32 channel count and double rate that ReadHeaderSid reads) and 44
                            // for the canonical WAV header.
                            if (m_bIsLooping)
                            {
                                //Start reading from start
                                if (m_fileFormat == SignalReader.FileFormat.Sid)
                                    m_binaryReader.BaseStream.Position = 12;
                                else
                                    if (m_fileFormat == SignalReader.FileFormat.Ssd)
                                        m_binaryReader.BaseStream.Position = 12;
                                    else
                                        if (m_fileFormat == SignalReader.FileFormat.Wav)
                                            m_binaryReader.BaseStream.Position = 44;
                            }
                            else
                                m_bShouldReaderStop = true;
                            // Ends this pass even when looping; the next pass resumes from the
                            // rewound position, or tears down when the stop flag was set.
                            break;
                        }
                    }
                    // The next pass is measured from when this pass began, not from when reading
                    // finished.
                    m_i64TicksLastOutputted = m_i64TicksNow;
                }
            }
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Starts reading the file.
        /// </summary>
        internal void StartMe()
        {
            // Already playing, so a second start does nothing.
            if (m_generatingTimerOrThread != null)
            {
                return;
            }
            else
            {
                // Opens the file only if it is not open yet, so header values read through
                // OpenFile stay in use. A failed open returns silently, with the file closed and
                // no event raised.
                if (m_binaryReader == null)
                {
                    SignalReader.OpenResult openResult = OpenFile();
                    if (openResult != SignalReader.OpenResult.OK)
                    {
                        CloseFile();
                        return;
                    }
                }

                // Cleared before the thread or timer starts, so the loop does not exit at once.
                m_bShouldReaderStop = false;

                if (m_threadType == ThreadType.Thread)
                {
                    Thread thread = new Thread(new ThreadStart(ThreadLoop));
                    thread.Name = "Signal Reader Thread";

                    // Stored before Start, so StartMe, OpenFile and ReadAllData already see
                    // playback as running.
                    m_generatingTimerOrThread = thread;

                    thread.Start();
                }
                else
                    if (m_threadType == ThreadType.Timer)
                    {
                        StartTimer();
                    }
            }
        }

        /// <summary>
        /// Sets up the timing state and starts a DispatcherTimer on the calling thread's
        /// dispatcher. Its first tick goes to m_generatorTimerFirst_Tick, which raises Started and
        /// then switches to the regular handler.
        /// </summary>
        private void StartTimer()
        {
            m_i64StartTicks = DateTime.Now.Ticks;
            m_i64OutputIntervalTicks = TimeSpan.FromMilliseconds(m_uiOutputInterval).Ticks;
            m_i64TicksLastOutputted = m_i64StartTicks;

            // OpenFile's header checks require a positive sampling frequency, so this interval is
            // finite.
            m_dSampleInterval = 1.0 / m_iSamplingFrequency;
            m_i64SamplesOutputtedTimerMode = 0;

            DispatcherTimer timer = new DispatcherTimer();
            timer.Tick += new EventHandler(m_generatorTimerFirst_Tick);
            //Can you use smaller values <1 ms for timer interval modes
            //(WPF is no as accurate as it could because of other running threads)
            if (m_uiOutputInterval < 1)
                timer.Interval = new TimeSpan(0, 0, 0, 0, 1);
            else
                timer.Interval = new TimeSpan(0, 0, 0, 0, (int)m_uiOutputInterval);

            // A non-null handle marks playback as running.
            m_generatingTimerOrThread = timer;

            timer.Start();
        }


        /// <summary>
        /// Worker thread body. It raises Started on this thread, then polls about every
        /// millisecond. Each time more than the output interval has elapsed, it reads and emits the
        /// due bundles, handling markers and end of file as the timer handler does. Once the stop
        /// flag is set, it clears the handle, closes the file and raises Stopped, still on this
        /// thread.
        /// </summary>
        private void ThreadLoop()
        {
            if (Started != null)
                Started(new StartedEventArgs(m_iSamplingFrequency, m_iBitsPerSample, m_iChannelCount));

            m_i64StartTicks = DateTime.Now.Ticks; ;
            m_i64OutputIntervalTicks = TimeSpan.FromMilliseconds(m_uiOutputInterval).Ticks;
            m_i64TicksLastOutputted = m_i64StartTicks;

            m_dSampleInterval = 1.0 / m_iSamplingFrequency;
            m_i64SamplesOutputtedTimerMode = 0;

            long i64RequiredSamples = 0;
            int iSampleBundleCountToOutput = 0;
            double[][] aSamples = null;
            int iSamplesReadInThisTick = 0;
            int bundlesRead = 0;
            int iMarkerType = 0;
            SignalReader.ReadSampleBundlesStatus status;

            while (!m_bShouldReaderStop)
            {
                m_i64TicksNow = DateTime.Now.Ticks;
                if (m_i64TicksNow - m_i64TicksLastOutputted > m_i64OutputIntervalTicks)
                {
                    i64RequiredSamples = (long)(TimeSpan.FromTicks(
                        m_i64TicksNow - m_i64StartTicks).TotalSeconds * m_iSamplingFrequency);

                    iSampleBundleCountToOutput = (int)(i64RequiredSamples - m_i64SamplesOutputtedTimerMode);

                    aSamples = new double[m_iChannelCount][];
                    iSamplesReadInThisTick = 0;
                    iMarkerType = 0;
                    // Also checks the stop flag, so a stop request ends the pass between reader
                    // calls.
                    while (iSamplesReadInThisTick < iSampleBundleCountToOutput && !m_bShouldReaderStop)
                    {
                        bundlesRead = 0;
                        if (m_fileFormat == SignalReader.FileFormat.Wav)
                            status = ReadSampleBundlesFromWav(iSampleBundleCountToOutput, ref aSamples, out bundlesRead, out iMarkerType);

                        else
                            status = ReadSampleBundlesFromSid(iSampleBundleCountToOutput, ref aSamples, out bundlesRead, out iMarkerType);

                        iSamplesReadInThisTick += bundlesRead;

                        if (bundlesRead > 0)
                        {
                            // Same timestamp rule as timer mode: the chunk's first bundle, counted
                            // from one.
                            RaiseDataGeneratedEvent(aSamples, false);
                            m_i64SamplesOutputtedTimerMode += bundlesRead;
                        }

                        if (status == SignalReader.ReadSampleBundlesStatus.Marker)
                        {
                            if (MarkerRead != null)
                                MarkerRead(new MarkerReadEventArgs(iMarkerType, (m_i64SamplesOutputtedTimerMode + 1) * m_dSampleInterval));
                        }
                        else
                        {
                            if (status ==
                                SignalReader.ReadSampleBundlesStatus.SamplesPartiallyReadEndOfFile)
                            {
                                if (EndOfFile != null)
                                    EndOfFile();
                                if (m_bIsLooping)
                                {
                                    //Start reading from start
                                    if (m_fileFormat == SignalReader.FileFormat.Sid)
                                    {
                                        m_binaryReader.BaseStream.Position = 12;
                                    }
                                    else
                                        if (m_fileFormat == SignalReader.FileFormat.Ssd)
                                        {
                                            m_binaryReader.BaseStream.Position = 12;
                                        }
                                        else
                                            if (m_fileFormat == SignalReader.FileFormat.Wav)
                                            {
                                                m_binaryReader.BaseStream.Position = 44;
                                            }
                                }
                                else
                                    m_bShouldReaderStop = true;
                                break;
                            }
                        }
                    }
                    m_i64TicksLastOutputted = m_i64TicksNow;
                }
                // Sleeps between polls, which limits how often the elapsed-time check runs.
                Thread.Sleep(1);
            }
            // Cleared before closing and raising Stopped, so code reacting to Stopped sees the
            // reader as idle and may start it again.
            m_generatingTimerOrThread = null;

            CloseFile();

            if (Stopped != null)
                Stopped();
        }

        #endregion
        #region Events

        [Description("New data generated.")]
        [field: NonSerialized]
        public event DataGeneratedEventHandler DataGenerated;

        [Description("Marker read.")]
        [field: NonSerialized]
        public event MarkerReadEventHandler MarkerRead;

        [Description("Signal reader has been started.")]
        [field: NonSerialized]
        public event StartedEventHandler Started;

        [Description("Signal reader has stopped.")]
        [field: NonSerialized]
        public event StoppedEventHandler Stopped;

        [Description("End of file has been reached.")]
        [field: NonSerialized]
        public event EndOfFileEventHandler EndOfFile;

        /// <summary>
        /// Builds the event arguments with timestamp (emitted count + 1) × sample interval and
        /// status Ok; both branches build the same arguments.
        /// </summary>
        private void RaiseDataGeneratedEvent(double[][] aSamples, bool isTimer)
        {
            if (isTimer)
            {
                if (DataGenerated != null)
                    DataGenerated(new DataGeneratedEventArgs(
                        aSamples,
                        (m_i64SamplesOutputtedTimerMode + 1) * m_dSampleInterval,
                        DataGeneratedStatus.Ok));
            }
            else
            {
                if (DataGenerated != null)
                    DataGenerated(new DataGeneratedEventArgs(
                        aSamples,
                        (m_i64SamplesOutputtedTimerMode + 1) * m_dSampleInterval,
                        DataGeneratedStatus.Ok));
            }
        }

        #endregion
        #region Extensibility methods

        /// <summary>
        /// Returns the cached license result unless it is false or the static deployment key
        /// changed. In those cases it loads the embedded resource, calls LicenseChecker.Validate
        /// and stores the error level it reports. errorLevel starts as the last stored level and is
        /// overwritten when Validate runs. Any exception leaves license null, so the result becomes
        /// false.
        /// </summary>
        internal bool CheckLicense(object obj, out int errorLevel)
        {
            errorLevel = m_iAlfErrorLevel;
            if (!m_bLicenseOk || HasDeploymentKeyChanged)
            {
                bool designTime;
                designTime = System.ComponentModel.LicenseManager.UsageMode == LicenseUsageMode.Designtime;

                CustomLicense license = null;
                try
                {
                    // Resource name built from StaticTools.AssemblySimpleName; its bytes are
                    // passed to LicenseChecker.Validate as they are.
                    string resourceName = StaticTools.AssemblySimpleName + ".Resources.DoNotRemove.plh";
                    byte[] bytesToDes;
                    // GetManifestResourceStream returns null when no resource has this name. The
                    // BinaryReader constructor then throws, the catch below takes it, and the
                    // check fails.
                    using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                    {
                        using (BinaryReader binaryReader = new BinaryReader(stream))
                        {
                            bytesToDes = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
                        }
                    }
                    license = LicenseChecker.Validate(obj.GetType(), new LicenseInstance(obj, DeploymentKey, designTime), bytesToDes, out errorLevel, out DateTime buildTime, ref m_featureNumbers);
                    lock (m_alfErrorLevelLock)
                    {
                        m_iAlfErrorLevel = errorLevel;
                    }
                }
                catch
                {
                }

                // Cleared even when validation threw; a false result is still retried on the next
                // call because m_bLicenseOk stays false.
                HasDeploymentKeyChanged = false;

                if (license != null)
                {
                    m_bLicenseOk = true;
                }
                else
                {
                    m_bLicenseOk = false;
                }
            }

            return m_bLicenseOk;
        }
        /// <summary>
        /// Shared by all instances; SetDeploymentKey writes it under its lock.
        /// </summary>
        internal static string DeploymentKey = string.Empty;
        /// <summary>
        /// Static, so the first instance whose CheckLicense runs after a key change clears it for
        /// all instances.
        /// </summary>
        internal static bool HasDeploymentKeyChanged = false;
        private static readonly object SetDeploymentKeyLock = new object();

        /// <summary>
        /// Closing the reader also closes the FileStream it wraps; with no file open this does
        /// nothing.
        /// </summary>
        private void CloseFile()
        {
            if (m_binaryReader != null)
            {
                m_binaryReader.Close();
                m_binaryReader = null;
            }
        }

        /// <summary>
        /// Opens m_strFileName and parses its header, choosing the format from the extension alone.
        /// It refuses while playback runs. Header values are reset before parsing, and any result
        /// other than OK leaves the file closed.
        /// </summary>
        internal SignalReader.OpenResult OpenFile()
        {
            if (m_generatingTimerOrThread != null)
                return SignalReader.OpenResult.SignalReaderRunning;

            SignalReader.OpenResult openResult = SignalReader.OpenResult.OK;

            CloseFile();

            m_iBitsPerSample = 0;
            m_iChannelCount = 0;
            m_iSamplingFrequency = 0;
            m_lFileSize = 0;
            m_lSampleBundleCount = 0;

            try
            {
                // Any exception while opening the file (missing, locked or a bad path) becomes
                // FileNotAccessible.
                m_binaryReader = new BinaryReader(new FileStream(m_strFileName, FileMode.Open, FileAccess.Read));
            }
            catch
            {
                m_binaryReader = null;
                return SignalReader.OpenResult.FileNotAccessible;
            }

            // The extension is compared in lower case, so .WAV is accepted as well.
            string strExtension = Path.GetExtension(m_strFileName).ToLower();

            m_lFileSize = m_binaryReader.BaseStream.Length;

            if (strExtension == ".wav")
            {
                m_fileFormat = SignalReader.FileFormat.Wav;
                SignalReader.WavHeaderReadResult wavReadResult = ReadHeaderWav();
                if (wavReadResult == SignalReader.WavHeaderReadResult.InvalidWavFormat)
                    openResult = SignalReader.OpenResult.UnknownWaveFormat;
            }
            else
            {
                if (strExtension == ".sid")
                {
                    m_fileFormat = SignalReader.FileFormat.Sid;
                    m_iBitsPerSample = 32;
                    // Fewer than 12 bytes cannot hold the int32 channel count and the double rate,
                    // and ReadHeaderSid would run past the end of the file.
                    if (m_lFileSize < 12)
                        openResult = SignalReader.OpenResult.UnknownWaveFormat;
                    else
                    {
                        ReadHeaderSid();
                        if (!IsHeaderValid(4))
                            openResult = SignalReader.OpenResult.UnknownWaveFormat;
                    }
                }
                else
                {
                    // SSD files share the SID header layout, parser and decoder.
                    if (strExtension == ".ssd")
                    {
                        m_fileFormat = SignalReader.FileFormat.Ssd;
                        m_iBitsPerSample = 32;
                        if (m_lFileSize < 12)
                            openResult = SignalReader.OpenResult.UnknownWaveFormat;
                        else
                        {
                            ReadHeaderSid();
                            if (!IsHeaderValid(4))
                                openResult = SignalReader.OpenResult.UnknownWaveFormat;
                        }
                    }
                    else
                        openResult = SignalReader.OpenResult.UnknownExtension;
                }
            }

            if (openResult != SignalReader.OpenResult.OK)
                CloseFile();

            return openResult;
        }

        /// <summary>
        /// Reads the format fields that start at byte 20 of the canonical 44-byte RIFF header into
        /// a WavInfo struct. It rejects non-PCM data and widths other than 8 or 16 bits, and leaves
        /// the stream at byte 44, where sample data starts.
        /// </summary>
        private SignalReader.WavHeaderReadResult ReadHeaderWav()
        {
            //Wav files have 44 byte long header before raw data
            m_binaryReader.BaseStream.Position = 0;
            m_binaryReader.BaseStream.Position = 20;
            // A short read means the file ends inside the header.
            byte[] baBytes = m_binaryReader.ReadBytes(Marshal.SizeOf(typeof(SignalReader.WavInfo)));
            if (baBytes.Length < Marshal.SizeOf(typeof(SignalReader.WavInfo)))
                return SignalReader.WavHeaderReadResult.InvalidWavFormat;
            // Pinned so the buffer cannot move while PtrToStructure copies from its address; the
            // handle is freed right after.
            GCHandle gCHandle = GCHandle.Alloc(baBytes, GCHandleType.Pinned);
            SignalReader.WavInfo wavInfo = (SignalReader.WavInfo)Marshal.PtrToStructure(gCHandle.AddrOfPinnedObject(), typeof(SignalReader.WavInfo));
            gCHandle.Free();

            if (wavInfo.sAudioFormat != 1)    //PCM = 1
                return SignalReader.WavHeaderReadResult.InvalidWavFormat;

            m_iChannelCount = wavInfo.sChannels;
            m_iSamplingFrequency = wavInfo.iSampleRate;
            m_iBitsPerSample = wavInfo.sBitsPerSample;

            // Only 8 and 16 bit widths are decoded, so any other width fails here, which also
            // keeps the division below from being by zero.
            if ((m_iBitsPerSample != 8 && m_iBitsPerSample != 16) || !IsHeaderValid(m_iBitsPerSample / 8))
                return SignalReader.WavHeaderReadResult.InvalidWavFormat;

            //Jump 44 byte what is the length of wav header
            m_binaryReader.BaseStream.Position = 44;
            // Example: 2 channels at 16 bits in a 4044-byte file give (4044 − 44) / (2 × 2) = 1000
            // bundles; integer division drops any trailing partial bundle.
            m_lSampleBundleCount = (m_lFileSize - m_binaryReader.BaseStream.Position) / (m_iChannelCount * m_iBitsPerSample / 8);

            return SignalReader.WavHeaderReadResult.OK;
        }

        /// <summary>
        /// The header is an int32 channel count followed by a double sampling rate, which is
        /// rounded to the nearest integer. The stream is left at byte 12, the first data word.
        /// </summary>
        private void ReadHeaderSid()
        {
            m_binaryReader.BaseStream.Position = 0;
            m_iChannelCount = m_binaryReader.ReadInt32();
            m_iSamplingFrequency = (int)Math.Round(m_binaryReader.ReadDouble());
            // Checked first so that a zero or negative channel count cannot divide by zero; in
            // that case the bundle count keeps the 0 set by OpenFile.
            if (IsHeaderValid(4))
                m_lSampleBundleCount = (m_lFileSize - m_binaryReader.BaseStream.Position) / (m_iChannelCount * 4);
        }

        private bool IsHeaderValid(int iBytesPerSample)
        {
            // Cast to long so that a huge channel count cannot overflow the product; one bundle's
            // bytes must fit within the file size.
            return m_iChannelCount > 0 && m_iSamplingFrequency > 0 && iBytesPerSample > 0
                && (long)m_iChannelCount * iBytesPerSample <= m_lFileSize;
        }

        #endregion
        #region Private event handlers

        /// <summary>
        /// First tick only: it replaces itself with the regular handler, raises Started on the
        /// dispatcher thread, then runs a regular pass at once so output begins on this tick.
        /// </summary>
        private void m_generatorTimerFirst_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            if (timer != null)
            {
                //Change the event handler and start regular calculations
                timer.Tick -= m_generatorTimerFirst_Tick;
                timer.Tick += m_generatorTimer_Tick;

                //Here we are safe regarding user-thread event handler conflict
                if (Started != null)
                    Started(new StartedEventArgs(m_iSamplingFrequency, m_iBitsPerSample, m_iChannelCount));

                m_generatorTimer_Tick(sender, e);
            }
        }
        /// <summary>
        /// Maps each connected target to its five delegates in a fixed order (DataGenerated,
        /// Started, Stopped, EndOfFile, MarkerRead); Disconnect relies on this order by index.
        /// </summary>
        private readonly Dictionary<object, List<Delegate>> m_dict = new Dictionary<object, List<Delegate>>();
        /// <summary>
        /// Subscribes the given handlers and remembers them under target so Disconnect can remove
        /// exactly those. Returns false for a null target or when every handler is null.
        /// Dictionary.Add throws ArgumentException if the target is already connected. Null
        /// handlers are stored, and adding them to an event has no effect.
        /// </summary>
        public bool Connect(object target, DataGeneratedEventHandler dataGenerated, StartedEventHandler started, StoppedEventHandler stopped, EndOfFileEventHandler endOfFile, MarkerReadEventHandler markerRead)
        {
            //General checks

            if (target == null)
                return false;

            if (dataGenerated == null && started == null && stopped == null && endOfFile == null && markerRead == null)
                return false;

            //Add entry for this target, which holds references to each delegate
            m_dict.Add(target, new List<Delegate>()
            {
                dataGenerated,
                started,
                stopped,
                endOfFile,
                markerRead
            });

            //Connect all the delegates
            this.DataGenerated += dataGenerated;
            this.EndOfFile += endOfFile;
            this.MarkerRead += markerRead;
            this.Started += started;
            this.Stopped += stopped;

            return true;
        }

        /// <summary>
        /// Unsubscribes the handlers remembered for target; removing a null delegate leaves an
        /// event unchanged. Returns false for a target that is not connected.
        /// </summary>
        public bool Disconnect(object target)
        {
            if (m_dict.ContainsKey(target))
            {
                List<Delegate> oldEvents = m_dict[target];
                m_dict.Remove(target);

                //Disconnect all the associated delegates
                DataGenerated -= (DataGeneratedEventHandler)oldEvents[0];
                Started -= (StartedEventHandler)oldEvents[1];
                Stopped -= (StoppedEventHandler)oldEvents[2];
                EndOfFile -= (EndOfFileEventHandler)oldEvents[3];
                MarkerRead -= (MarkerReadEventHandler)oldEvents[4];

                return true;
            }
            else
                return false;
        }
        #endregion
        #region Sample reading methods

        /// <summary>
        /// Decodes SID and SSD data: each 4-byte word is an int32 sample scaled by m_dFactor, with
        /// channels interleaved. A marker word stops decoding. If it is the first word read, the
        /// call returns Marker with the word's low byte as the type and the stream just past it.
        /// Otherwise it returns the samples before the marker and sets the stream back onto it, so
        /// the next call reports it.
        /// </summary>
        private unsafe SignalReader.ReadSampleBundlesStatus ReadSampleBundlesFromSid(int iSampleBundleCountToRead, ref double[][] samples, out int bundlesRead, out int markerType)
        {
            int iChannelCount = m_iChannelCount;

            long i64PositionStart = m_binaryReader.BaseStream.Position;

            for (int ch = 0; ch < iChannelCount; ch++)
                samples[ch] = new double[iSampleBundleCountToRead];

            bool endOfFile = false;
            bundlesRead = 0;
            // Bytes needed for the request; for example, 3 channels and 100 bundles ask for 1200
            // bytes.
            int iBytesRequestedToRead = m_iChannelCount * 4 * iSampleBundleCountToRead;
            byte[] data = new byte[iBytesRequestedToRead];
            int bytesRead = m_binaryReader.Read(data, 0, iBytesRequestedToRead);
            if (bytesRead < iBytesRequestedToRead)
            {
                endOfFile = true;
            }
            int iSizeOfInt = 4;
            // Number of 4-byte words read, not of bundles; the loop walks word by word and
            // completes a bundle after every channel-count words.
            int bundleCount = bytesRead / iSizeOfInt;
            int idxStart = 0;
            int int32value = 0;
            int markerValue = 0;
            markerType = 0;
            int channelCounter = 0;    //0..m_iChannelCount - 1 which channel index is to be written next time
            SignalReader.ReadSampleBundlesStatus status = SignalReader.ReadSampleBundlesStatus.AllSamplesRead;
            for (int bundleIdx = 0; bundleIdx < bundleCount; bundleIdx++)
            {
                //Convert 4 byte chunks from byte to int32 and then to dobule
                idxStart = bundleIdx * iSizeOfInt;
                int32value = 0;
                ((byte*)&int32value)[0] = data[idxStart];
                ((byte*)&int32value)[1] = data[idxStart + 1];
                ((byte*)&int32value)[2] = data[idxStart + 2];
                ((byte*)&int32value)[3] = data[idxStart + 3];

                if (int32value > int.MaxValue - 256)  //values from 0x7F FF FF 00 upwards are markers
                {
                    if (idxStart == 0)  //marker (next bundle does not need to read from the beginningl it can be cout from idxStart + 4
                    {
                        status = SignalReader.ReadSampleBundlesStatus.Marker;
                        markerValue = int32value & 0xFF;
                        markerType = markerValue;
                        // Skips only the marker word, so the next call starts on the following
                        // sample data.
                        m_binaryReader.BaseStream.Position = i64PositionStart + iSizeOfInt;
                        break;
                    }
                    else
                    {
                        status = SignalReader.ReadSampleBundlesStatus.SamplesPartiallyReadMarkerNext;
                        // Sets the stream back to the marker so that the next call sees it as its
                        // first word; the arrays are trimmed to the complete bundles read.
                        m_binaryReader.BaseStream.Position = i64PositionStart + idxStart;
                        for (int ch = 0; ch < iChannelCount; ch++)
                            Array.Resize<double>(ref samples[ch], bundlesRead);
                        break;
                    }
                }
                else
                    samples[channelCounter][bundlesRead] = (int32value) * m_dFactor;
                //When sweeping the channels all are read and when channelCounter == 0 new sample counter is incremented:
                channelCounter++;
                if (channelCounter >= iChannelCount)
                {
                    channelCounter = 0;
                    bundlesRead++;
                }
            }

            // With no marker, the arrays are trimmed when fewer bundles arrived, and a short read
            // is reported as end of file even if some samples came back.
            if (status == SignalReader.ReadSampleBundlesStatus.AllSamplesRead)
            {
                if (bundlesRead < iSampleBundleCountToRead)
                {
                    for (int ch = 0; ch < iChannelCount; ch++)
                    {
                        Array.Resize<double>(ref samples[ch], bundlesRead);
                    }
                }
                if (endOfFile)
                {
                    status = SignalReader.ReadSampleBundlesStatus.SamplesPartiallyReadEndOfFile;
                }
            }

            return status;
        }

        /// <summary>
        /// Decodes interleaved PCM. 8-bit samples are unsigned with 128 as zero, 16-bit samples are
        /// signed, and both are scaled by m_dFactor. There are no markers, so the result is either
        /// all samples read or, on a short read, end of file with the arrays trimmed.
        /// </summary>
        private unsafe SignalReader.ReadSampleBundlesStatus ReadSampleBundlesFromWav(int iSampleBundleCountToRead, ref double[][] samples, out int bundlesRead, out int markerType)
        {
            int iChannelCount = m_iChannelCount;
            markerType = 0;

            for (int ch = 0; ch < iChannelCount; ch++)
                samples[ch] = new double[iSampleBundleCountToRead];

            bool endOfFile = false;
            bundlesRead = 0;
            int iBytesInSample = m_iBitsPerSample / 8;
            // Example: stereo at 16 bits and 500 bundles request 2 × 2 × 500 = 2000 bytes.
            int iBytesRequestedToRead = m_iChannelCount * iBytesInSample * iSampleBundleCountToRead;
            byte[] data = new byte[iBytesRequestedToRead];
            int bytesRead = m_binaryReader.Read(data, 0, iBytesRequestedToRead);
            if (bytesRead < iBytesRequestedToRead)
            {
                endOfFile = true;
            }

            int iChannelCounter = 0;    //0..m_iChannelCount - 1 which channel index is to be written next time
            // In 8-bit data, byte 0 becomes −128 × factor and byte 255 becomes 127 × factor.
            if (iBytesInSample == 1)
            {
                for (int byteIdx = 0; byteIdx < bytesRead; byteIdx += iBytesInSample)
                {
                    //Only 1 byte per sample, which needs to be converted to signed byte
                    samples[iChannelCounter][bundlesRead] = (data[byteIdx] - 128) * m_dFactor;    // signed 8 bit per sample
                    //When sweeping the channels all are read and when iChannelCount == 0 new sample counter is incremented:
                    iChannelCounter++;
                    if (iChannelCounter >= iChannelCount)
                    {
                        iChannelCounter = 0;
                        bundlesRead++;
                    }
                }
            }
            else
            {
                if (iBytesInSample == 2)     // 16 bit signed int
                {
                    short int16Sample = 0;
                    // The bytes are copied in file order into the short's memory, which gives the
                    // little-endian WAV value on little-endian hosts.
                    for (int byteIdx = 0; byteIdx < bytesRead; byteIdx += iBytesInSample)
                    {
                        ((byte*)&int16Sample)[0] = data[byteIdx];
                        ((byte*)&int16Sample)[1] = data[byteIdx + 1];
                        //Only 2 bytes per sample, which needs to be converted to signed INT16
                        samples[iChannelCounter][bundlesRead] = int16Sample * m_dFactor;    // signed 16 bit per sample
                        //When sweeping the channels all are read and when iChannelCount == 0 new sample counter is incremented:
                        iChannelCounter++;
                        if (iChannelCounter >= iChannelCount)
                        {
                            iChannelCounter = 0;
                            bundlesRead++;
                        }
                    }
                }
            }

            // Without end of file every requested bundle was filled, so no trimming is needed.
            if (endOfFile)
            {
                if (bundlesRead < iSampleBundleCountToRead)
                {
                    for (int ch = 0; ch < iChannelCount; ch++)
                        Array.Resize<double>(ref samples[ch], bundlesRead);
                }

                return SignalReader.ReadSampleBundlesStatus.SamplesPartiallyReadEndOfFile;
            }

            else
                return SignalReader.ReadSampleBundlesStatus.AllSamplesRead;
        }

        /// <summary>
        /// Loads a whole file synchronously on the calling thread and stores fileName as the
        /// current file. It needs a valid license with no positive error level and the signal-tools
        /// feature set. It then reads chunk by chunk until the header's bundle count or end of
        /// file, and joins the chunks per channel. Each marker is stamped (bundles read so far + 1)
        /// / sampling frequency. samples stays null when nothing was read, and the file is closed
        /// afterwards.
        /// </summary>
        public SignalReader.OpenResult ReadAllData(string fileName, out int channelCount, out int samplingFrequency, out double[][] samples, out SignalReader.Marker[] markers)
        {
            samples = null;
            channelCount = 0;
            samplingFrequency = 0;
            markers = null;
            if (m_generatingTimerOrThread != null)
                return SignalReader.OpenResult.SignalReaderRunning;
            CloseFile();    //Releases the m_binaryReader for external use.

            m_strFileName = fileName;

            int errorLevel;
            CheckLicense(this, out errorLevel);
            if (!m_bLicenseOk || errorLevel > 0 || m_featureNumbers[FeatureNumberSignalTools] == 0)
                return SignalReader.OpenResult.LicenseError;

            SignalReader.OpenResult openResult = OpenFile();
            if (openResult != SignalReader.OpenResult.OK)
            {
                CloseFile();
                return openResult;
            }

            channelCount = m_iChannelCount;
            samplingFrequency = m_iSamplingFrequency;
            long SampleBundleCountToRead = m_lSampleBundleCount;

            int totalReadBundles = 0;
            int readBundles = 0;

            List<double[][]> allSamplesList = new List<double[][]>();
            List<SignalReader.Marker> markerList = new List<SignalReader.Marker>();

            double[][] nextSamples;
            int readStatusInt = 0;
            while (totalReadBundles < SampleBundleCountToRead)
            {
                readBundles = 0;
                // Requests only the remaining count, so reading ends exactly at the header's
                // bundle count.
                int requestCount = (int)SampleBundleCountToRead - totalReadBundles;
                SignalReader.ReadSampleBundlesStatus readStatus;
                nextSamples = new double[m_iChannelCount][];
                if (m_fileFormat == SignalReader.FileFormat.Wav)
                {
                    readStatus = ReadSampleBundlesFromWav(requestCount, ref nextSamples, out readBundles, out readStatusInt);
                }
                else
                {
                    readStatus = ReadSampleBundlesFromSid(requestCount, ref nextSamples, out readBundles, out readStatusInt);
                }

                totalReadBundles += readBundles;
                if (readBundles > 0)
                {
                    // Empty chunks, such as the one returned at a marker, are not kept.
                    allSamplesList.Add(nextSamples);
                }
                if (readStatus == SignalReader.ReadSampleBundlesStatus.Marker)
                {
                    markerList.Add(new SignalReader.Marker
                    {
                        Type = readStatusInt,
                        TimeStamp = (double)(totalReadBundles + 1) / m_iSamplingFrequency
                    });
                }
                if (readStatus == SignalReader.ReadSampleBundlesStatus.SamplesPartiallyReadEndOfFile)
                {
                    // Also sets the stop flag that playback uses.
                    m_bShouldReaderStop = true;
                    break;
                }
            }

            //Count samples
            int totalBundleCountInAllArrays = 0;
            foreach (double[][] srcArray in allSamplesList)
            {
                // Each chunk's length is taken from its first channel; all channel arrays of a
                // chunk have the same length.
                if (srcArray != null && srcArray[0] != null)
                    totalBundleCountInAllArrays += srcArray[0].Length;
            }

            //Copy the sample arrays
            if (totalBundleCountInAllArrays > 0)
            {
                double[][] samplesLocal = new double[m_iChannelCount][];
                for (int ch = 0; ch < m_iChannelCount; ch++)
                {
                    samplesLocal[ch] = new double[totalBundleCountInAllArrays];
                }

                int prevdest = 0;
                foreach (double[][] srcArray in allSamplesList)
                {
                    int bundleCountToAdd = srcArray[0].Length;
                    for (int ch = 0; ch < m_iChannelCount; ch++)
                    {
                        // prevdest is where the chunk starts in the combined arrays; for example,
                        // chunks of 300 and 200 bundles land at 0 and 300.
                        Array.Copy(srcArray[ch], 0, samplesLocal[ch], prevdest, bundleCountToAdd);
                    }
                    prevdest += bundleCountToAdd;
                }

                samples = samplesLocal;
            }

            // An empty array, not null, when the file has no markers.
            markers = markerList.ToArray();

            CloseFile();

            return openResult;
        }

        #endregion
        #region Methods of Object

        public override string ToString()
        {
            return "Signal reader";
        }
        #endregion
    }

    /// <summary>
    /// Exception whose Message always returns the same fixed text.
    /// </summary>
    internal class LicenseException
        : Exception
    {
        public LicenseException()
        {

        }

        public override string Message
        {
            get
            {
                return "License is not valid.";
            }
        }
    }
}

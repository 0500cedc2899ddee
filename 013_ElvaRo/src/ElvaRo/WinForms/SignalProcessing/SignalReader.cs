/*
 * Plays back recorded multichannel signal files as a timed stream, or loads them whole, from a
 * Windows Forms control with Run, Loop and Open controls. OpenFileImpl picks a header parser by
 * extension, which sets channel count, rate, bit depth and length in bundles. InvokeStartImpl then
 * starts either a worker thread (ThreadImpl) or a UI timer (ThreadImplStart, then OnStarting, then
 * OnTimerTick). Each cycle works out from elapsed wall-clock time how many bundles are due. It
 * pulls them through ReadI16 or ReadSingle and hands de-interlaced per-channel arrays to
 * GetDataAndInvokeEvent, which raises DataGenerated after a license check. A non-null m_thread
 * marks the reader as running, and m_bIsRunningMustBeStopped is the stop signal: the loop that
 * sees it closes the file and raises Stopped.
 */
namespace ElvaRo.WinForms.SignalProcessing {
    using ElvaRo.Licensing;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// The control is both the reader and its own small toolbar. Fields marked NonSerialized hold
    /// runtime state that OpenFileImpl and the start methods rebuild.
    /// </summary>
    [Serializable, Description("Signal reader for various formats.")]
    public sealed class SignalReader : UserControl {
        /// <summary>
        /// Shared by every instance; LicenseIsOK passes it to LicenseChecker.Validate, and
        /// SetDeploymentKey is the writer shown here.
        /// </summary>
        internal static string DeploymentKey = string.Empty;
        /// <summary>
        /// Makes the next LicenseIsOK call revalidate even when its instance already holds a valid
        /// result; LicenseIsOK clears it again after checking.
        /// </summary>
        internal static bool HasDeploymentKeyChanged = false;
        /// <summary>
        /// Stop request flag and idle marker: true until InvokeStartImpl clears it, and set back to
        /// true by a stop request, the Run checkbox, Dispose or a non-looping end of file. It is
        /// volatile because the UI thread writes it while ThreadImpl polls it.
        /// </summary>
        [NonSerialized]
        internal volatile bool m_bIsRunningMustBeStopped = true;
        internal bool m_bIsLooping;
        [NonSerialized]
        internal bool m_bIsValid;
        internal const bool DefaultIsLooping = false;
        /// <summary>
        /// Channel count, bit depth and sampling frequency are set by the header readers;
        /// OpenFileImpl resets them to zero before each open.
        /// </summary>
        internal int m_iChannelCount;
        internal int m_iBitsPerSample;
        internal int m_iSamplingFrequency;
        [NonSerialized]
        internal long m_lFileSize;
        [NonSerialized]
        internal long m_lLength;
        [NonSerialized]
        private volatile int m_iFeatureNumber = int.MinValue;
        [NonSerialized]
        private object m_featureNumberLock = new object();
        /// <summary>
        /// Passed to InternalUtils.InvokeHandlers for every event raised in thread mode; timer mode
        /// ignores it.
        /// </summary>
        internal bool m_bThreadInvoking;
        internal const bool DefaultThreadInvoking = false;
        internal ThreadType m_threadType;
        internal const ThreadType DefaultThreadType = ThreadType.Thread;
        /// <summary>
        /// Multiplier applied to every sample value by both readers.
        /// </summary>
        internal double m_dFactor = DefaultFactor;
        internal const double DefaultFactor = 1.0;
        [NonSerialized]
        internal string m_strFileName = "";
        /// <summary>
        /// Output interval in milliseconds, clamped to 0..5000 by OutputInterval. It is converted
        /// to ticks and to a timer interval only when a run starts, so a change during a run takes
        /// effect at the next start.
        /// </summary>
        internal uint m_uiOutputInterval = DefaultOutputInterval;
        internal const uint DefaultOutputInterval = 10;
        [NonSerialized]
        internal byte[] m_pcAuthenticationData = InternalUtils.CreateLicenseBuffer();
        /// <summary>
        /// Maps each target given to Connect to its five handlers in the order data, started,
        /// stopped, end of file, marker; Disconnect relies on that order.
        /// </summary>
        private Dictionary<object, List<Delegate>> m_dict = new Dictionary<object, List<Delegate>>();
        private static readonly object SetDeploymentKeyLock = new object();
        internal const int FeatureNumberSignalTools = 7;
        [NonSerialized]
        private DataGeneratedEventHandler m_DataGenerated;
        [NonSerialized]
        private MarkerReadEventHandler m_MarkerRead;
        [NonSerialized]
        private StartedEventHandler m_Started;
        [NonSerialized]
        private StoppedEventHandler m_Stopped;
        [NonSerialized]
        private EndOfFileEventHandler m_EndOfFile;
        [NonSerialized]
        private System.IO.BinaryReader m_fileReader;
        /// <summary>
        /// Seconds per bundle, 1/fs. Event timestamps are (m_lSamplesRead + 1) times this, e.g. at
        /// 1000 Hz after 499 bundles the next stamp is 0.5 s.
        /// </summary>
        [NonSerialized]
        private double m_dSamplePeriod;
        [NonSerialized]
        private FileFormat m_eFileFormat;
        /// <summary>
        /// Holds either the worker Thread or the Forms Timer driving playback, and is null when
        /// idle. IsReaderEnabled, OpenFileImpl, ReadAllData and the ThreadType and ThreadInvoking
        /// setters read it as the running indicator.
        /// </summary>
        [NonSerialized]
        private object m_thread;
        /// <summary>
        /// Output interval in 100 ns ticks, e.g. 10 ms gives 100000.
        /// </summary>
        [NonSerialized]
        private long m_lOutputInterval;
        /// <summary>
        /// Wall-clock start of the run in ticks; together with m_lSamplesRead it fixes how many
        /// bundles are due at any moment.
        /// </summary>
        [NonSerialized]
        private long m_lTimeStart;
        [NonSerialized]
        private long m_lTimeLastRead;
        [NonSerialized]
        private long m_lTimeNow;
        /// <summary>
        /// Bundles delivered since the run started. A loop rewind does not reset it, so the due
        /// count keeps growing across loops and timestamps keep increasing.
        /// </summary>
        [NonSerialized]
        private long m_lSamplesRead;
        internal const bool DefaultIsReaderEnabled = false;
        [NonSerialized]
        private Action<object, CustomDataEventArgs> m_customDataHandler;
        private IContainer components;

        /// <summary>
        /// Null or empty keys are stored without validation. Any other key must pass
        /// LicenseChecker.IsDeployable, otherwise an ArgumentException is thrown and nothing
        /// changes. The lock keeps two callers from interleaving updates of the key and the change
        /// flag.
        /// </summary>
        public static void SetDeploymentKey(string deploymentKey) {
            lock (SetDeploymentKeyLock) {
                if (!string.IsNullOrEmpty(deploymentKey) && !LicenseChecker.IsDeployable(deploymentKey))
                {
                    throw new ArgumentException("Please check a valid deployment key.");
                }
                SignalReader.DeploymentKey = deploymentKey;
                SignalReader.HasDeploymentKeyChanged = true;
            }
        }

        [Description("New data generated.")]
        public event DataGeneratedEventHandler DataGenerated {
            // Lock-free subscribe: combine the handler into a snapshot and publish it with
            // CompareExchange only if the field still holds that snapshot. If another thread
            // changed the field meanwhile, CompareExchange returns the newer value and the loop
            // retries against it. The other event accessors below use the same loop.
            add {
                DataGeneratedEventHandler handler2;
                DataGeneratedEventHandler m_DataGenerated = this.m_DataGenerated;
                do {
                    handler2 = m_DataGenerated;
                    DataGeneratedEventHandler handler3 = (DataGeneratedEventHandler)Delegate.Combine(handler2, value);
                    m_DataGenerated = Interlocked.CompareExchange<DataGeneratedEventHandler>(ref this.m_DataGenerated, handler3, handler2);
                }
                while (m_DataGenerated != handler2);
            }
            // Removal uses the same compare-and-retry loop, so a concurrent add or remove on
            // another thread is not lost.
            remove {
                DataGeneratedEventHandler handler2;
                DataGeneratedEventHandler m_DataGenerated = this.m_DataGenerated;
                do {
                    handler2 = m_DataGenerated;
                    DataGeneratedEventHandler handler3 = (DataGeneratedEventHandler)Delegate.Remove(handler2, value);
                    m_DataGenerated = Interlocked.CompareExchange<DataGeneratedEventHandler>(ref this.m_DataGenerated, handler3, handler2);
                }
                while (m_DataGenerated != handler2);
            }
        }

        [Description("Marker read.")]
        public event MarkerReadEventHandler MarkerRead {
            add {
                MarkerReadEventHandler handler2;
                MarkerReadEventHandler m_MarkerRead = this.m_MarkerRead;
                do {
                    handler2 = m_MarkerRead;
                    MarkerReadEventHandler handler3 = (MarkerReadEventHandler)Delegate.Combine(handler2, value);
                    m_MarkerRead = Interlocked.CompareExchange<MarkerReadEventHandler>(ref this.m_MarkerRead, handler3, handler2);
                }
                while (m_MarkerRead != handler2);
            }
            remove {
                MarkerReadEventHandler handler2;
                MarkerReadEventHandler m_MarkerRead = this.m_MarkerRead;
                do {
                    handler2 = m_MarkerRead;
                    MarkerReadEventHandler handler3 = (MarkerReadEventHandler)Delegate.Remove(handler2, value);
                    m_MarkerRead = Interlocked.CompareExchange<MarkerReadEventHandler>(ref this.m_MarkerRead, handler3, handler2);
                }
                while (m_MarkerRead != handler2);
            }
        }

        [Description("Signal reader has been started.")]
        public event StartedEventHandler Started {
            add {
                StartedEventHandler handler2;
                StartedEventHandler m_Started = this.m_Started;
                do {
                    handler2 = m_Started;
                    StartedEventHandler handler3 = (StartedEventHandler)Delegate.Combine(handler2, value);
                    m_Started = Interlocked.CompareExchange<StartedEventHandler>(ref this.m_Started, handler3, handler2);
                }
                while (m_Started != handler2);
            }
            remove {
                StartedEventHandler handler2;
                StartedEventHandler m_Started = this.m_Started;
                do {
                    handler2 = m_Started;
                    StartedEventHandler handler3 = (StartedEventHandler)Delegate.Remove(handler2, value);
                    m_Started = Interlocked.CompareExchange<StartedEventHandler>(ref this.m_Started, handler3, handler2);
                }
                while (m_Started != handler2);
            }
        }

        [Description("Signal reader has stopped.")]
        public event StoppedEventHandler Stopped {
            add {
                StoppedEventHandler handler2;
                StoppedEventHandler m_Stopped = this.m_Stopped;
                do {
                    handler2 = m_Stopped;
                    StoppedEventHandler handler3 = (StoppedEventHandler)Delegate.Combine(handler2, value);
                    m_Stopped = Interlocked.CompareExchange<StoppedEventHandler>(ref this.m_Stopped, handler3, handler2);
                }
                while (m_Stopped != handler2);
            }
            remove {
                StoppedEventHandler handler2;
                StoppedEventHandler m_Stopped = this.m_Stopped;
                do {
                    handler2 = m_Stopped;
                    StoppedEventHandler handler3 = (StoppedEventHandler)Delegate.Remove(handler2, value);
                    m_Stopped = Interlocked.CompareExchange<StoppedEventHandler>(ref this.m_Stopped, handler3, handler2);
                }
                while (m_Stopped != handler2);
            }
        }

        [Description("End of file has been reached.")]
        public event EndOfFileEventHandler EndOfFile {
            add {
                EndOfFileEventHandler handler2;
                EndOfFileEventHandler m_EndOfFile = this.m_EndOfFile;
                do {
                    handler2 = m_EndOfFile;
                    EndOfFileEventHandler handler3 = (EndOfFileEventHandler)Delegate.Combine(handler2, value);
                    m_EndOfFile = Interlocked.CompareExchange<EndOfFileEventHandler>(ref this.m_EndOfFile, handler3, handler2);
                }
                while (m_EndOfFile != handler2);
            }
            remove {
                EndOfFileEventHandler handler2;
                EndOfFileEventHandler m_EndOfFile = this.m_EndOfFile;
                do {
                    handler2 = m_EndOfFile;
                    EndOfFileEventHandler handler3 = (EndOfFileEventHandler)Delegate.Remove(handler2, value);
                    m_EndOfFile = Interlocked.CompareExchange<EndOfFileEventHandler>(ref this.m_EndOfFile, handler3, handler2);
                }
                while (m_EndOfFile != handler2);
            }
        }

        /// <summary>
        /// Three filter pairs, one for each extension that OpenFileImpl accepts; OpenButton_Click
        /// uses it for the file dialog.
        /// </summary>
        [Description("Filter string for file open dialog.")]
        public static string FileFilterString => "Wave audio files|*.wav|Signal files by National Instruments|*.sid|Signal files by Siemens|*.ssd";

        /// <summary>
        /// Subscribes to the aggregator before building child controls, so OnKeyChanged can update
        /// this instance's feature number. InitializeControl then copies the Loop checkbox state
        /// into m_bIsLooping.
        /// </summary>
        public SignalReader() {
            this.m_customDataHandler = new Action<object, CustomDataEventArgs>(this.OnKeyChanged);
            CustomWeakEventAggregator.Subscribe(this.m_customDataHandler);
            this.InitializeControl();
        }

        /// <summary>
        /// Unsubscribes the delegate instance stored at construction.
        /// </summary>
        ~SignalReader() {
            CustomWeakEventAggregator.Unsubscribe(this.m_customDataHandler);
        }

        #region Public properties

        [Category("Signal reader"), Description("Sampling frequency. The number of output points calculated per second.")]
        public int SamplingFrequency {
            get {
                return this.m_iSamplingFrequency;
            }
        }

        [Category("Signal reader"), Description("Channel count.")]
        public int ChannelCount {
            get {
                return this.m_iChannelCount;
            }
        }

        /// <summary>
        /// Number of sample bundles (one value per channel) in the open file, computed from the
        /// file size by the header readers.
        /// </summary>
        [Category("Signal reader")]
        public long Length {
            get {
                return this.m_lLength;
            }
        }

        [Category("Signal reader"), Description("File size in bytes.")]
        public long FileSize {
            get {
                return this.m_lFileSize;
            }
        }

        [Category("Signal reader"), Description("Bits per sample.")]
        public int BitsPerSample {
            get {
                return this.m_iBitsPerSample;
            }
        }
        #endregion

        /// <summary>
        /// Aggregator callback: stores e.Data1 as the feature number, which LicenseIsOK returns as
        /// num until it next revalidates.
        /// </summary>
        private void OnKeyChanged(object source, CustomDataEventArgs e) {
            lock (this.m_featureNumberLock) {
                this.m_iFeatureNumber = e.Data1;
            }
        }

        /// <summary>
        /// Timer-mode playback cycle, run on the UI thread. A pending stop request is handled
        /// first: the timer is stopped and unhooked, m_thread is cleared, the file is closed and
        /// Stopped is raised directly. A stop therefore takes effect at the next tick, not when it
        /// is requested.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e) {
            if (this.m_bIsRunningMustBeStopped) {
                System.Windows.Forms.Timer timer = sender as System.Windows.Forms.Timer;
                if (timer != null) {
                    timer.Stop();
                    timer.Tick -= new EventHandler(this.OnTimerTick);
                    this.m_thread = null;
                    this.CloseFile();
                    if (this.m_Stopped != null) {
                        this.m_Stopped();
                    }
                }
                return;
            }
            this.m_lTimeNow = DateTime.Now.Ticks;
            // Nothing is read until more than one output interval has passed since the last read,
            // however often the ticks arrive.
            if ((this.m_lTimeNow - this.m_lTimeLastRead) > this.m_lOutputInterval) {
                // Due bundles are what the elapsed time calls for minus what was already
                // delivered. For example, 2.5 s into a run at 8000 Hz with 19950 delivered gives
                // 20000 - 19950 = 50. Counting from the start time rather than from ticks keeps
                // playback at file rate even when ticks are late.
                int sampleBundlesCountToRead = (int)(((long)(TimeSpan.FromTicks(this.m_lTimeNow - this.m_lTimeStart).TotalSeconds * this.m_iSamplingFrequency)) - this.m_lSamplesRead);
                // Only the outer array is created here; the read methods allocate each channel's
                // array on every call.
                double[][] samplesDeInterlaced = new double[this.m_iChannelCount][];
                int sampleBundlesReadTotal = 0;
                int markerTypeRead = 0;
                // A marker or a short read returns fewer bundles; the next pass continues from
                // wherever the reader left the stream position.
                while (sampleBundlesReadTotal < sampleBundlesCountToRead) {
                    int samplesCountRead = 0;
                    ReadSampleBundlesStatus status;
                    // WAV files go through ReadI16 (8- or 16-bit integers); SID and SSD files go
                    // through ReadSingle (32-bit integers with embedded markers).
                    if (this.m_eFileFormat == FileFormat.Wav) {
                        status = this.ReadI16(sampleBundlesCountToRead, ref samplesDeInterlaced, out samplesCountRead, out markerTypeRead);
                    }
                    else {
                        status = this.ReadSingle(sampleBundlesCountToRead, ref samplesDeInterlaced, out samplesCountRead, out markerTypeRead);
                    }
                    sampleBundlesReadTotal += samplesCountRead;
                    if (samplesCountRead > 0) {
                        // Data is delivered before m_lSamplesRead advances, so the event's
                        // timestamp belongs to the chunk's first bundle.
                        this.GetDataAndInvokeEvent(samplesDeInterlaced, true);
                        this.m_lSamplesRead += samplesCountRead;
                    }
                    // A marker at the current position was consumed without samples. MarkerRead is
                    // stamped at the next bundle's time and reading continues.
                    if (status == ReadSampleBundlesStatus.Marker) {
                        if (this.m_MarkerRead != null) {
                            this.m_MarkerRead(new MarkerReadEventArgs(markerTypeRead, ((this.m_lSamplesRead + 1L) * this.m_dSamplePeriod)));
                        }
                        continue;
                    }
                    // On end of file, EndOfFile is raised. When looping, the stream is rewound
                    // past the header to the first data byte (12 for SID and SSD, 44 for WAV) and
                    // this cycle ends; otherwise a stop is requested and the next tick tears down.
                    if (status == ReadSampleBundlesStatus.SamplesPartiallyReadEndOfFile) {
                        if (this.m_EndOfFile != null) {
                            this.m_EndOfFile();
                        }
                        if (this.m_bIsLooping) {
                            if (this.m_eFileFormat == FileFormat.Sid) {
                                this.m_fileReader.BaseStream.Position = 12L;
                            }
                            else if (this.m_eFileFormat == FileFormat.Ssd) {
                                this.m_fileReader.BaseStream.Position = 12L;
                            }
                            else if (this.m_eFileFormat == FileFormat.Wav) {
                                this.m_fileReader.BaseStream.Position = 0x2cL;
                            }
                            break;
                        }
                        this.m_bIsRunningMustBeStopped = true;
                        break;
                    }
                }
                this.m_lTimeLastRead = this.m_lTimeNow;
            }
        }

        /// <summary>
        /// Ignored while already running. If no file is open, m_strFileName is opened; on failure
        /// the file is closed and the method returns with m_thread still null, which is how
        /// CheckBox_Changed detects the failure. The stop flag is cleared before the thread or
        /// timer exists so the playback loop does not exit at once.
        /// </summary>
        internal void InvokeStartImpl() {
            if (this.m_thread != null) {
                return;
            }
            if ((this.m_fileReader == null) && (this.OpenFileImpl() != OpenResult.OK)) {
                this.CloseFile();
                return;
            }
            this.m_bIsRunningMustBeStopped = false;
            ThreadType threadType = this.m_threadType;
            if (threadType != ThreadType.Thread) {
                if (threadType == ThreadType.Timer) {
                    this.ThreadImplStart();
                }
                return;
            }
            Thread thread = new Thread(new ThreadStart(this.ThreadImpl)) {
                Name = "SignalReaderThread"
            };
            this.m_thread = thread;
            thread.Start();
        }

        /// <summary>
        /// Timer-mode start. The same timing state as in ThreadImpl is reset on the calling thread,
        /// then a Forms timer is created whose first tick goes to OnStarting. A 0 ms interval is
        /// raised to 1 because a Forms timer interval must be positive.
        /// </summary>
        private void ThreadImplStart() {
            this.m_lTimeStart = DateTime.Now.Ticks;
            this.m_lOutputInterval = TimeSpan.FromMilliseconds(this.m_uiOutputInterval).Ticks;
            this.m_lTimeLastRead = this.m_lTimeStart;
            this.m_dSamplePeriod = 1.0 / ((double)this.m_iSamplingFrequency);
            this.m_lSamplesRead = 0L;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Tick += new EventHandler(this.OnStarting);
            if (this.m_uiOutputInterval < 1L) {
                timer.Interval = 1;
            }
            else {
                timer.Interval = (int)this.m_uiOutputInterval;
            }
            // Storing the timer in m_thread is what marks the reader as running in timer mode.
            this.m_thread = timer;
            timer.Start();
        }

        /// <summary>
        /// Worker-thread playback. Started is raised before timing begins, so time spent in Started
        /// handlers does not count as elapsed playback. The loop then polls, reading the due
        /// bundles as OnTimerTick does, and also checks the stop flag between reads so a stop
        /// during a long catch-up ends early.
        /// </summary>
        private void ThreadImpl() {
            InternalUtils.InvokeHandlers(this, m_bThreadInvoking, m_Started,  new StartedEventArgs(this.m_iSamplingFrequency, this.m_iBitsPerSample, this.m_iChannelCount));
            this.m_lTimeStart = DateTime.Now.Ticks;
            this.m_lOutputInterval = TimeSpan.FromMilliseconds(this.m_uiOutputInterval).Ticks;
            this.m_lTimeLastRead = this.m_lTimeStart;
            this.m_dSamplePeriod = 1.0 / ((double)this.m_iSamplingFrequency);
            this.m_lSamplesRead = 0L;
            int sampleBundlesCountToRead = 0;
            double[][] samplesDeInterlaced = null;
            int sampleBundlesReadTotal = 0;
            int samplesCountRead = 0;
            int markerTypeRead = 0;
                // Runs until the flag is set by a stop request, by Dispose, or by end of file
                // without looping.
                while (!this.m_bIsRunningMustBeStopped) {
                this.m_lTimeNow = DateTime.Now.Ticks;
                if ((this.m_lTimeNow - this.m_lTimeLastRead) > m_lOutputInterval) {
                    sampleBundlesCountToRead = (int)((long)(TimeSpan.FromTicks(m_lTimeNow - m_lTimeStart).TotalSeconds * m_iSamplingFrequency) - m_lSamplesRead);
                    var channelCount = this.m_iChannelCount;
                    samplesDeInterlaced = new double[channelCount][];
                    sampleBundlesReadTotal = 0;

                    while ((sampleBundlesReadTotal < sampleBundlesCountToRead) && !this.m_bIsRunningMustBeStopped) {
                        ReadSampleBundlesStatus status;
                        samplesCountRead = 0;
                        if (this.m_eFileFormat == FileFormat.Wav) {
                            status = this.ReadI16(sampleBundlesCountToRead, ref samplesDeInterlaced, out samplesCountRead, out markerTypeRead);
                        }
                        else {
                            status = this.ReadSingle(sampleBundlesCountToRead, ref samplesDeInterlaced, out samplesCountRead, out markerTypeRead);
                        }
                        sampleBundlesReadTotal += samplesCountRead;
                        if (samplesCountRead > 0) {
                            this.GetDataAndInvokeEvent(samplesDeInterlaced, false);
                            this.m_lSamplesRead += samplesCountRead;
                        }
                        if (status == ReadSampleBundlesStatus.Marker) {
                            InternalUtils.InvokeHandlers(this, m_bThreadInvoking, m_MarkerRead, new MarkerReadEventArgs(markerTypeRead, ((this.m_lSamplesRead + 1L) * this.m_dSamplePeriod)));
                            continue;
                        }
                        // Same end-of-file handling as the timer path, except that events are
                        // raised through InternalUtils.InvokeHandlers.
                        if (status == ReadSampleBundlesStatus.SamplesPartiallyReadEndOfFile) {
                            InternalUtils.InvokeHandlers(this, m_bThreadInvoking, m_EndOfFile);

                            if (this.m_bIsLooping) {
                                if (this.m_eFileFormat == FileFormat.Sid) {
                                    this.m_fileReader.BaseStream.Position = 12L;
                                }
                                else if (this.m_eFileFormat == FileFormat.Ssd) {
                                    this.m_fileReader.BaseStream.Position = 12L;
                                }
                                else if (this.m_eFileFormat == FileFormat.Wav) {
                                    this.m_fileReader.BaseStream.Position = 0x2cL;
                                }
                                break;
                            }
                            this.m_bIsRunningMustBeStopped = true;
                            break;
                        }
                    }
                    this.m_lTimeLastRead = this.m_lTimeNow;
                }

                // Sleep(1) keeps the poll from spinning; the pacing comes from the elapsed-time
                // calculation, not from this delay.
                Thread.Sleep(1);
            }
            // Teardown runs on the worker. m_thread is cleared and the file closed before Stopped
            // is raised, so Stopped handlers see the reader as not running.
            this.m_thread = null;
            this.CloseFile();
            InternalUtils.InvokeHandlers(this, this.m_bThreadInvoking, this.m_Stopped);
        }

        /// <summary>
        /// Delivers one chunk. If the license check fails, returns a positive feature number, or
        /// byte 7 of the authentication buffer is zero, the samples are replaced by zero arrays
        /// with the same channel count and length. Timer mode calls the handlers directly on the UI
        /// thread; thread mode goes through InternalUtils.InvokeHandlers with the ThreadInvoking
        /// setting.
        /// </summary>
        private void GetDataAndInvokeEvent(double[][] channels, bool isSingleThreaded) {
            int num;
            this.LicenseIsOK(this, out num);
            if (!this.m_bIsValid || ((num > 0) || (this.m_pcAuthenticationData[7] == 0))) {
                int length = channels.Length;
                // channels[0] exists because OpenFileImpl accepts only files with at least one
                // channel.
                int num3 = channels[0].Length;
                channels = new double[length][];
                for (int i = 0; i < length; i++) {
                    channels[i] = new double[num3];
                }
            }
            if (isSingleThreaded) {
                if (m_DataGenerated != null) {
                    m_DataGenerated(new DataGeneratedEventArgs(channels, (this.m_lSamplesRead + 1L) * this.m_dSamplePeriod, DataGeneratedStatus.Ok));
                }
            }
            else {
                InternalUtils.InvokeHandlers(this, this.m_bThreadInvoking, m_DataGenerated, new DataGeneratedEventArgs(channels, (this.m_lSamplesRead + 1L) * this.m_dSamplePeriod, DataGeneratedStatus.Ok));
            }
        }


        /// <summary>
        /// num is first set from the cached feature number. A valid result with no deployment key
        /// change is returned without rechecking, which keeps the call per chunk cheap. Otherwise
        /// the embedded license resource is read in full and validated against the type of
        /// testLicenses. Any exception, such as a missing resource making the stream null, leaves
        /// license null, so the result is invalid.
        /// </summary>
        internal bool LicenseIsOK(object testLicenses, out int num) {
            num = this.m_iFeatureNumber;
            if (this.m_bIsValid && !SignalReader.HasDeploymentKeyChanged) {
                return this.m_bIsValid;
            }
            // Design-time use is detected through LicenseManager and passed into the license
            // instance.
            bool isDesignTime = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
            CustomLicense license = null;
            try {
                string name = "ElvaRo.WinForms.SignalProcessing.bin.WelveLio.MathCoreNET.signaltools.NET6.lcu";
                byte[] buffer;
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
                using (BinaryReader reader = new BinaryReader(stream)) {
                    buffer = reader.ReadBytes((int)reader.BaseStream.Length);
                }

                license = LicenseChecker.Validate(testLicenses.GetType(), new LicenseInstance(testLicenses, DeploymentKey, isDesignTime), buffer, out num, out DateTime exp, ref this.m_pcAuthenticationData, null, false);
                lock (this.m_featureNumberLock) {
                    this.m_iFeatureNumber = num;
                }
            }
            catch {
            }
            // Cleared whether validation succeeded or failed.
            SignalReader.HasDeploymentKeyChanged = false;
            this.m_bIsValid = license != null;
            return this.m_bIsValid;
        }

        /// <summary>
        /// Closing the BinaryReader also closes the FileStream it wraps. The null field is what
        /// OpenFileImpl and InvokeStartImpl test to decide whether a file is open.
        /// </summary>
        private void CloseFile() {
            if (this.m_fileReader != null) {
                this.m_fileReader.Close();
                this.m_fileReader = null;
            }
        }

        /// <summary>
        /// Refused while running, because the playback loop owns the reader. The previous file and
        /// metadata are discarded first. The extension, compared in lower case, selects the parser,
        /// and any result other than OK closes the file again.
        /// </summary>
        internal OpenResult OpenFileImpl() {
            if (this.m_thread != null) {
                return OpenResult.SignalReaderRunning;
            }
            OpenResult result = OpenResult.OK;
            this.CloseFile();
            this.m_iBitsPerSample = 0;
            this.m_iChannelCount = 0;
            this.m_iSamplingFrequency = 0;
            this.m_lFileSize = 0L;
            this.m_lLength = 0L;
            try {
                this.m_fileReader = new BinaryReader(new FileStream(this.m_strFileName, FileMode.Open, FileAccess.Read));
            }
            catch {
                this.m_fileReader = null;
                return OpenResult.FileNotAccessible;
            }
            // A name without an extension yields an empty string here and falls through to
            // UnknownExtension.
            string extension = Path.GetExtension(this.m_strFileName).ToLower();
            this.m_lFileSize = this.m_fileReader.BaseStream.Length;
            if (extension == ".wav") {
                this.m_eFileFormat = FileFormat.Wav;
                if (this.ReadWavHeader() == WavHeaderReadResult.InvalidWavFormat) {
                    result = OpenResult.UnknownWaveFormat;
                }
            }
            else if (extension == ".sid") {
                this.m_eFileFormat = FileFormat.Sid;
                // SID and SSD samples are 32-bit and share the 12-byte header read by
                // ReadSIDHeader. A channel count still zero afterwards means that header was
                // rejected.
                this.m_iBitsPerSample = 0x20;
                this.ReadSIDHeader();
                if (this.m_iChannelCount <= 0) {
                    result = OpenResult.FileNotAccessible;
                }
            }
            else if (extension == ".ssd") {
                this.m_eFileFormat = FileFormat.Ssd;
                this.m_iBitsPerSample = 0x20;
                this.ReadSIDHeader();
                if (this.m_iChannelCount <= 0) {
                    result = OpenResult.FileNotAccessible;
                }
            }
            else {
                result = OpenResult.UnknownExtension;
            }
            if (result != OpenResult.OK) {
                this.CloseFile();
            }
            return result;
        }

        /// <summary>
        /// Reads the 16 format bytes at offset 20 of a canonical RIFF/WAVE header. It accepts only
        /// PCM (format 1) with a positive channel count and rate and 8 or 16 bits per sample.
        /// Sample data is then read from byte 44 onward.
        /// </summary>
        private WavHeaderReadResult ReadWavHeader() {
            this.m_fileReader.BaseStream.Position = 0L;
            this.m_fileReader.BaseStream.Position = 20L;
            // With Pack = 1, Marshal.SizeOf gives 16; fewer bytes back means the file is too short
            // for a header.
            int infoSize = Marshal.SizeOf(typeof(WavInfo));
            byte[] infoBytes = this.m_fileReader.ReadBytes(infoSize);
            if (infoBytes.Length < infoSize) {
                return WavHeaderReadResult.InvalidWavFormat;
            }
            // Pinning keeps the buffer address fixed while PtrToStructure copies the bytes into
            // WavInfo.
            GCHandle handle = GCHandle.Alloc(infoBytes, GCHandleType.Pinned);
            WavInfo info = (WavInfo)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(WavInfo));
            handle.Free();
            if (info.sAudioFormat != 1) {
                return WavHeaderReadResult.InvalidWavFormat;
            }
            if (info.sChannels <= 0 || info.iSampleRate <= 0 || (info.sBitsPerSample != 8 && info.sBitsPerSample != 16)) {
                return WavHeaderReadResult.InvalidWavFormat;
            }
            this.m_iChannelCount = info.sChannels;
            this.m_iSamplingFrequency = info.iSampleRate;
            this.m_iBitsPerSample = info.sBitsPerSample;
            this.m_fileReader.BaseStream.Position = 0x2cL;
            // Bundles equal data bytes divided by bytes per bundle: a 176444-byte stereo 16-bit
            // file gives (176444 - 44) / 4 = 44100. Integer division drops a trailing partial
            // bundle.
            this.m_lLength = (this.m_lFileSize - this.m_fileReader.BaseStream.Position) / ((this.m_iChannelCount * this.m_iBitsPerSample) / 8);
            return WavHeaderReadResult.OK;
        }

        /// <summary>
        /// The header is an Int32 channel count followed by a Double sampling rate, 12 bytes in
        /// all, with 4-byte samples after it. A file shorter than that, or out-of-range values,
        /// leaves the zeros that OpenFileImpl set, which OpenFileImpl reports as FileNotAccessible.
        /// </summary>
        private void ReadSIDHeader() {
            this.m_fileReader.BaseStream.Position = 0L;
            if (this.m_lFileSize < 12L) {
                return;
            }
            int channelCount = this.m_fileReader.ReadInt32();
            // Rounded because the rate is kept as an int.
            double samplingFrequency = Math.Round(this.m_fileReader.ReadDouble());
            long dataBytes = this.m_lFileSize - this.m_fileReader.BaseStream.Position;
            // The channel count must leave room for at least one 4-byte value per channel, and the
            // rate must be at least 1 Hz and fit in an int.
            if (channelCount <= 0 || channelCount > dataBytes / 4L || !(samplingFrequency >= 1.0 && samplingFrequency <= int.MaxValue)) {
                return;
            }
            this.m_iChannelCount = channelCount;
            this.m_iSamplingFrequency = (int)samplingFrequency;
            // Example: a 1012-byte file with 2 channels has 1000 data bytes, and 1000 / 8 = 125
            // bundles.
            this.m_lLength = dataBytes / ((long)this.m_iChannelCount * 4L);
        }

        /// <summary>
        /// First tick only: swaps itself for OnTimerTick and raises Started on the UI thread. It
        /// then runs a playback cycle at once, so the first data does not wait another interval.
        /// </summary>
        private void OnStarting(object sender, EventArgs e) {
            System.Windows.Forms.Timer timer = sender as System.Windows.Forms.Timer;
            if (timer != null) {
                timer.Tick -= new EventHandler(this.OnStarting);
                timer.Tick += new EventHandler(this.OnTimerTick);
                if (m_Started != null) {
                    m_Started(new StartedEventArgs(this.m_iSamplingFrequency, this.m_iBitsPerSample, this.m_iChannelCount));
                }
                this.OnTimerTick(sender, e);
            }
        }

        /// <summary>
        /// Reads up to sampleBundlesCountToRead bundles of 32-bit integers, scales them by
        /// m_dFactor and de-interlaces them into one array per channel. A marker word stops the
        /// read, as handled below.
        /// </summary>
        private ReadSampleBundlesStatus ReadSingle(int sampleBundlesCountToRead, ref double[][] samplesDeInterlaced, out int samplesCountRead, out int markerTypeRead) {
            long position = this.m_fileReader.BaseStream.Position;
            long bytesPerBundle = (long)this.m_iChannelCount * 4L;
            long remainingBytes = Math.Max(0L, this.m_fileReader.BaseStream.Length - position);
            // Arrays are sized to the smaller of the request and the bundles left in the file plus
            // one. For example, 50 requested with 100 bytes left in a 2-channel file gives min(50,
            // 100/8 + 1) = 13.
            int bundlesToAllocate = (int)Math.Min(sampleBundlesCountToRead, remainingBytes / bytesPerBundle + 1L);
            
            for (int i = 0; i < m_iChannelCount; i++) {
                samplesDeInterlaced[i] = new double[bundlesToAllocate];
            }
            var samplesLast = false;
            samplesCountRead = 0;
            // The byte request is capped at what remains in the file. Near the end fewer bytes
            // come back, and samplesLast marks the end of the file.
            long countBytesToRead = bytesPerBundle * sampleBundlesCountToRead;
            int countBytesToBuffer = (int)Math.Min(countBytesToRead, remainingBytes);
            byte[] buffer = new byte[countBytesToBuffer];
            int countBytesRead = this.m_fileReader.Read(buffer, 0, countBytesToBuffer);
            if (countBytesRead < countBytesToRead) {
                samplesLast = true;
            }
            int bytesPerSample = 4;
            // This counts 4-byte values, not bundles; the bundle index advances after every
            // m_iChannelCount values.
            int sampleBundlesCountRead = countBytesRead / bytesPerSample;
            int z = 0;
            int val = 0;
            int m = 0;
            markerTypeRead = 0;
            int channelIx = 0;
            ReadSampleBundlesStatus status = ReadSampleBundlesStatus.AllSamplesRead;
            for (int j = 0; j < sampleBundlesCountRead; j++) {
                z = j * bytesPerSample;
                unsafe {
                    fixed (byte* pInt32 = &(buffer[z])) {
                        val = *((int*)pInt32);
                    }
                }
                // Values from 2147483392 up to int.MaxValue are marker words, not samples; their
                // low byte is the marker type.
                if ((val <= int.MaxValue && val >= 2147483392)) {
                    if (z == 0) {
                        status = ReadSampleBundlesStatus.Marker;
                        m = val & 0xff;
                        markerTypeRead = m;
                        // Only the marker word is skipped; buffered samples after it are read
                        // again on the next call.
                        this.m_fileReader.BaseStream.Position = (position + bytesPerSample);
                    }
                    else {
                        status = ReadSampleBundlesStatus.SamplesPartiallyReadMarkerNext;
                        // A marker after some samples: rewind to the marker so the next call
                        // reports it, and trim the arrays to the complete bundles before it.
                        this.m_fileReader.BaseStream.Position = (position + z);
                        for (int k = 0; k < this.m_iChannelCount; k++) {
                            System.Array.Resize<double>(ref samplesDeInterlaced[k], samplesCountRead);
                        }
                    }
                    break;

                }
                samplesDeInterlaced[channelIx][samplesCountRead] = val * m_dFactor;
                channelIx++;
                if (channelIx >= this.m_iChannelCount) {
                    channelIx = 0;
                    samplesCountRead++;
                }
            }
            // With no marker, the arrays are trimmed to the bundles read when short, and a short
            // byte read is reported as end of file.
            if (status == ReadSampleBundlesStatus.AllSamplesRead) {
                if (samplesCountRead < sampleBundlesCountToRead) {
                    for (int l = 0; l < this.m_iChannelCount; l++) {
                        System.Array.Resize<double>(ref samplesDeInterlaced[l], samplesCountRead);
                    }
                }
                if (samplesLast) {
                    status = ReadSampleBundlesStatus.SamplesPartiallyReadEndOfFile;
                }
            }
            return status;
        }

        /// <summary>
        /// The WAV counterpart of ReadSingle, without marker handling. It reads up to the requested
        /// bundles of 8-bit unsigned or 16-bit signed PCM, scales them by m_dFactor and
        /// de-interlaces them by channel. It returns SamplesPartiallyReadEndOfFile when fewer bytes
        /// than requested were available.
        /// </summary>
        private ReadSampleBundlesStatus ReadI16(int sampleBundlesCountToRead, ref double[][] samplesDeInterlaced, out int samplesCountRead, out int markerTypeRead) {
            markerTypeRead = 0;
            bool samplesLast = false;
            samplesCountRead = 0;
            int bytesPerSample = this.m_iBitsPerSample / 8;
            long bytesPerBundle = (long)this.m_iChannelCount * bytesPerSample;
            long remainingBytes = Math.Max(0L, this.m_fileReader.BaseStream.Length - this.m_fileReader.BaseStream.Position);
            // Uses the same allocation rule as ReadSingle: the smaller of the request and the
            // remaining bundles plus one.
            int bundlesToAllocate = (int)Math.Min(sampleBundlesCountToRead, remainingBytes / bytesPerBundle + 1L);
                        for (int i = 0; i < m_iChannelCount; i++) {
                samplesDeInterlaced[i] = new double[bundlesToAllocate];
            }
            long countBytesToRead = bytesPerBundle * sampleBundlesCountToRead;
            int countBytesToBuffer = (int)Math.Min(countBytesToRead, remainingBytes);
            byte[] buffer = new byte[countBytesToBuffer];
            int countBytesRead = this.m_fileReader.Read(buffer, 0, countBytesToBuffer);
            if (countBytesRead < countBytesToRead) {
                samplesLast = true;
            }
            int channelIx = 0;
            if (bytesPerSample == 1) {
                
                for (int j = 0; j < countBytesRead;) {
                    // 8-bit WAV samples are unsigned around 128. Subtracting 0x80 and casting to
                    // sbyte centres them, so 0x00 becomes -128, 0x80 becomes 0 and 0xFF becomes
                    // 127.
                    samplesDeInterlaced[channelIx][samplesCountRead] = ((sbyte)(buffer[j] - 0x80)) * m_dFactor;

                    channelIx++;
                    if (channelIx >= this.m_iChannelCount) {
                        channelIx = 0;
                        samplesCountRead++;
                    }
                    j += bytesPerSample;
                }
                
            }
            else if (bytesPerSample == 2) {

                for (int j = 0; j < countBytesRead;) {
                    short val = 0;
                    unsafe
                    {
                        fixed (byte* pInt = &(buffer[j]))
                        {
                            // Reads two bytes as a short in the machine's byte order, which on
                            // little-endian hosts matches the little-endian WAV data.
                            val = *((short*)pInt);
                        }
                    }
                    samplesDeInterlaced[channelIx][samplesCountRead] = val * m_dFactor;
                    channelIx++;
                    if (channelIx >= this.m_iChannelCount) {
                        channelIx = 0;
                        samplesCountRead++;
                    }
                    j += bytesPerSample;
                }

            }

            // Arrays are trimmed only at end of file. A full read already fills them, because a
            // full read implies the allocation equals the request.
            if (samplesLast) {
                if (samplesCountRead < sampleBundlesCountToRead) {
                    for (int k = 0; k < this.m_iChannelCount; k++) {
                        System.Array.Resize<double>(ref samplesDeInterlaced[k], samplesCountRead);
                    }
                }
                return ReadSampleBundlesStatus.SamplesPartiallyReadEndOfFile;
            }
            return ReadSampleBundlesStatus.AllSamplesRead;
        }

        /// <summary>
        /// Loads a whole file at once without starting playback. It fails with SignalReaderRunning
        /// while running and returns LicenseError where playback would deliver zeroed data. Reader
        /// chunks are collected, markers become Marker entries stamped in seconds, and the chunks
        /// are joined per channel at the end. The given file name stays as FileName even if opening
        /// fails.
        /// </summary>
        public OpenResult ReadAllData(string fileName, out int channelCount, out int samplingFrequency, out double[][] samples, out Marker[] markers) {
            samples = null;
            channelCount = 0;
            samplingFrequency = 0;
            markers = null;
            if (this.m_thread != null) {
                return OpenResult.SignalReaderRunning;
            }
            this.CloseFile();
            this.m_strFileName = fileName;
            this.LicenseIsOK(this, out int num);
            if (!this.m_bIsValid || ((num > 0) || (this.m_pcAuthenticationData[7] == 0))) {
                return OpenResult.LicenseError;
            }
            OpenResult result = this.OpenFileImpl();
            if (result != OpenResult.OK) {
                this.CloseFile();
                return result;
            }
            channelCount = this.m_iChannelCount;
            samplingFrequency = this.m_iSamplingFrequency;
            long totalBundleCount = this.m_lLength;
            int totalReadBundles = 0;
            int markerTypeRead = 0;
            List<double[][]> allSamplesList = new List<double[][]>();
            List<Marker> markerList = new List<Marker>();
            // The bound is the bundle count from the header; end of file also stops the loop
            // early.
            while (totalReadBundles < totalBundleCount) {
                int samplesCountRead = 0;
                int count = (int)(totalBundleCount - totalReadBundles);
                double[][] samplesDeInterlaced = new double[this.m_iChannelCount][];
                ReadSampleBundlesStatus status = (this.m_eFileFormat == FileFormat.Wav) ? this.ReadI16(count, ref samplesDeInterlaced, out samplesCountRead, out markerTypeRead) : this.ReadSingle(count, ref samplesDeInterlaced, out samplesCountRead, out markerTypeRead);
                totalReadBundles += samplesCountRead;
                if (samplesCountRead > 0) {
                    allSamplesList.Add(samplesDeInterlaced);
                }
                if (status == ReadSampleBundlesStatus.Marker) {
                    // The timestamp is (bundles read so far + 1) / rate; for example, a marker
                    // after 999 bundles at 1000 Hz gets 1.0 s.
                    Marker item = new Marker {
                        Type = markerTypeRead,
                        TimeStamp = (totalReadBundles + 1.0) / this.m_iSamplingFrequency
                    };

                    markerList.Add(item);
                }
                if (status == ReadSampleBundlesStatus.SamplesPartiallyReadEndOfFile) {
                    this.m_bIsRunningMustBeStopped = true;
                    break;
                }
            }
            // Each chunk's per-channel arrays were trimmed to its bundle count, so their lengths
            // add up to the total read.
            int totalBundleCountInAllArrays = 0;
            foreach (double[][] srcArray in allSamplesList) {
                if ((srcArray != null) && (srcArray[0] != null)) {
                    totalBundleCountInAllArrays += srcArray[0].Length;
                }
            }
            // If nothing was read, samples stays null while markers is still an array, possibly
            // empty.
            if (totalBundleCountInAllArrays > 0) {
                double[][] destinationArray = new double[this.m_iChannelCount][];
                for (int j = 0; j < this.m_iChannelCount; j++) {
                    destinationArray[j] = new double[totalBundleCountInAllArrays];
                }
                int destinationIndex = 0;
                foreach (double[][] srcArray in allSamplesList) {
                    int length = srcArray[0].Length;
                    for (int k = 0; k < this.m_iChannelCount; k++) {
                        Array.Copy(srcArray[k], 0, destinationArray[k], destinationIndex, length);
                    }
                    // For example, chunks of 100 and 50 bundles land at offsets 0 and 100 of
                    // 150-long arrays.
                    destinationIndex += length;
                }
                samples = destinationArray;
            }
            markers = markerList.ToArray();
            this.CloseFile();
            return result;
        }
        public override string ToString() {
            return "SignalReader";
        }
        /// <summary>
        /// Subscribes up to five handlers on behalf of target and records them for Disconnect.
        /// Returns false without change when target is null or every handler is null; null handlers
        /// among others are stored and add nothing. A target that is already connected makes
        /// Dictionary.Add throw ArgumentException before any handler is added.
        /// </summary>
        public bool Connect(object target,
                            DataGeneratedEventHandler dataGenerated,
                            StartedEventHandler started,
                            StoppedEventHandler stopped,
                            EndOfFileEventHandler endOfFile,
                            MarkerReadEventHandler markerRead) {
            bool boResult = false;
            if (target != null) {
                if (dataGenerated != null || started != null ||
                    stopped != null || endOfFile != null || markerRead != null) {
                    this.m_dict.Add(target, new List<Delegate> { dataGenerated, started, stopped, endOfFile, markerRead });
                    
                    this.DataGenerated += dataGenerated;
                    this.EndOfFile += endOfFile;
                    this.MarkerRead += markerRead;
                    this.Started += started;
                    this.Stopped += stopped;
                    boResult = true;
                }
            }
            return (boResult);
        }

        /// <summary>
        /// Removes the handlers that Connect stored for target, by list position, and returns false
        /// if target was never connected. A null target throws from ContainsKey.
        /// </summary>
        public bool Disconnect(object target) {
            bool boResult = false;
            if (m_dict.ContainsKey(target)) {
                var lst = m_dict[target];
                m_dict.Remove(target);
                this.DataGenerated -= lst[0] as DataGeneratedEventHandler;
                this.Started -= lst[1] as StartedEventHandler;
                this.Stopped -= lst[2] as StoppedEventHandler;
                this.EndOfFile -= lst[3] as EndOfFileEventHandler;
                this.MarkerRead -= lst[4] as MarkerReadEventHandler;
                boResult = true;
            }
            return (boResult);
        }

        #region public properties

        [Category("SignalReader"), Description("File name."), DefaultValue("")]
        public string FileName {
            get {
                return this.m_strFileName;
            }
            set {
                this.m_strFileName = value;
            }
        }

        /// <summary>
        /// The Loop checkbox is mirrored only once the control has a parent, using Invoke when
        /// called off the UI thread. Before that, UserControl_ParentChanged copies the value in.
        /// </summary>
        [Category("SignalReader"), Description("Looping read."), DefaultValue(false)]
        public bool IsLooping {
            get {
                return this.m_bIsLooping;
            }
            set {
                this.m_bIsLooping = value;
                if (this.Parent != null) {
                    if (this.InvokeRequired) {
                        this.Invoke(new Action(() => this.checkBoxLoop.Checked = value));
                    }
                    else {
                        this.checkBoxLoop.Checked = value;
                    }
                }
            }
        }

        /// <summary>
        /// Values are clamped to 0..5000 ms rather than rejected.
        /// </summary>
        [Category("SignalReader"), Description("Output interval in ms."), DefaultValue(10u)]
        public int OutputInterval {
            get {
                return (int)this.m_uiOutputInterval;
            }
            set {
                if (value < 0) {
                    value = 0;
                }
                else if (value > 5000) {
                    value = 5000;
                }
                this.m_uiOutputInterval = (uint)value;
            }
        }

        /// <summary>
        /// Changes are ignored while running, because InvokeStartImpl chooses the mode once per
        /// run; ThreadInvoking below follows the same rule.
        /// </summary>
        [Category("SignalReader"), Description("Thread type. Timer or thread operation."), DefaultValue(ThreadType.Thread)]
        public ThreadType ThreadType {
            get {
                return this.m_threadType;
            }
            set {
                if (this.m_thread == null) {
                    this.m_threadType = value;
                }
            }
        }

        [Category("SignalReader"), Description("General factor for output signal."), DefaultValue((double)1.0)]
        public double Factor {
            get {
                return this.m_dFactor;
            }
            set {
                this.m_dFactor = value;
            }
        }

        [Category("SignalReader"), Description("Set this property to \"true\" if you want SignalReader instance to automatically synchronize GUI changes when new samples aregenerated (ThreadType is \"Thread\"). By setting it to \"false\" you need to do synchronization yourself. Note! If ThreadType is \"Timer\" value of this property has no effect."), DefaultValue(false)]
        public bool ThreadInvoking {
            get {
                return this.m_bThreadInvoking;
            }
            set {
                if (this.m_thread == null) {
                    this.m_bThreadInvoking = value;
                }
            }
        }

        /// <summary>
        /// The getter reports running by m_thread. Setting true starts playback; setting false only
        /// requests a stop, which the thread or timer completes later. The Run checkbox is updated
        /// with its handler detached, so the update does not reach CheckBox_Changed and start or
        /// stop a second time.
        /// </summary>
        [Category("SignalReader"), Description("Gets or sets the state (running or not) of this signal reader."), DefaultValue(false)]
        public bool IsReaderEnabled {
            get {
                return (this.m_thread != null);
            }
            set {
                if (value) {
                    this.InvokeStartImpl();
                }
                else {
                    this.m_bIsRunningMustBeStopped = true;
                }
                if (this.Parent != null) {
                    this.checkBoxIsEnabled.CheckedChanged -= new EventHandler(this.CheckBox_Changed);
                    if (this.InvokeRequired) {
                        this.Invoke(new Action(() => this.checkBoxIsEnabled.Checked = value));
                    }
                    else {
                        this.checkBoxIsEnabled.Checked = value;
                    }
                    this.checkBoxIsEnabled.CheckedChanged += new EventHandler(this.CheckBox_Changed);
                }
            }
        }

        #endregion

        /// <summary>
        /// The Loop checkbox's designer state becomes the initial looping value.
        /// </summary>
        private void InitializeControl() {
            this.InitializeComponent();
            this.m_bIsLooping = this.checkBoxLoop.Checked;
        }

        /// <summary>
        /// Drops all event handlers and requests a stop before releasing components. The file is
        /// closed here only when idle; a running loop closes it itself once it sees the stop flag.
        /// </summary>
        protected override void Dispose(bool disposing) {
            this.m_DataGenerated = null;
            this.m_MarkerRead = null;
            this.m_EndOfFile = null;
            this.m_Started = null;
            this.m_Stopped = null;
            this.m_bIsRunningMustBeStopped = true;
            if (disposing) {
                if (this.components != null) {
                    this.components.Dispose();
                }
                if (this.m_thread == null) {
                    this.CloseFile();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the one-row toolbar: Run and Loop checkboxes, a caption, a panel holding the
        /// file-name label, and the Open button, all docked left. It also wires the CheckedChanged
        /// handlers that other methods detach and reattach.
        /// </summary>
        private void InitializeComponent() {
            this.checkBoxIsEnabled = new CheckBox();
            this.checkBoxLoop = new CheckBox();
            this.labelFileNameCaption = new Label();
            this.panelLabelFileName = new Panel();
            this.labelFileName = new Label();
            this.buttonOpen = new Button();
            this.panelLabelFileName.SuspendLayout();
            base.SuspendLayout();
            this.checkBoxIsEnabled.AutoSize = true;
            this.checkBoxIsEnabled.Dock = DockStyle.Left;
            this.checkBoxIsEnabled.Location = new Point(0, 0);
            this.checkBoxIsEnabled.Name = "checkBoxIsEnabled";
            this.checkBoxIsEnabled.Size = new Size(0x41, 0x17);
            this.checkBoxIsEnabled.TabIndex = 4;
            this.checkBoxIsEnabled.Text = "Run";
            this.checkBoxIsEnabled.UseVisualStyleBackColor = true;
            this.checkBoxIsEnabled.CheckedChanged += new EventHandler(this.CheckBox_Changed);
            this.checkBoxLoop.AutoSize = true;
            this.checkBoxLoop.Dock = DockStyle.Left;
            this.checkBoxLoop.Location = new Point(0x41, 0);
            this.checkBoxLoop.Name = "checkBoxLoop";
            this.checkBoxLoop.Size = new Size(50, 0x17);
            this.checkBoxLoop.TabIndex = 20;
            this.checkBoxLoop.Text = "Loop";
            this.checkBoxLoop.UseVisualStyleBackColor = true;
            this.checkBoxLoop.CheckedChanged += new EventHandler(this.LoopingCheckBox_CheckedChanged);
            this.labelFileNameCaption.Dock = DockStyle.Left;
            this.labelFileNameCaption.Location = new Point(0x73, 0);
            this.labelFileNameCaption.Name = "labelFileNameCaption";
            this.labelFileNameCaption.Size = new Size(0x1a, 0x17);
            this.labelFileNameCaption.TabIndex = 0x15;
            this.labelFileNameCaption.Text = "File:";
            this.labelFileNameCaption.TextAlign = ContentAlignment.MiddleLeft;

            this.panelLabelFileName.Controls.Add(this.labelFileName);
            this.panelLabelFileName.Dock = DockStyle.Left;
            this.panelLabelFileName.Location = new Point(0x8d, 0);
            this.panelLabelFileName.Name = "panelLabelFileName";
            this.panelLabelFileName.Size = new Size(10, 0x17);
            this.panelLabelFileName.TabIndex = 0x16;
            this.labelFileName.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.labelFileName.AutoEllipsis = true;
            this.labelFileName.BackColor = SystemColors.Control;
            this.labelFileName.Location = new Point(0, 5);
            this.labelFileName.Name = "labelFileName";
            this.labelFileName.Size = new Size(10, 13);
            this.labelFileName.TabIndex = 5;
            this.labelFileName.Text = "-";
            this.buttonOpen.Dock = DockStyle.Left;
            this.buttonOpen.Location = new Point(0x97, 0);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new Size(0x4b, 0x17);
            this.buttonOpen.TabIndex = 0x17;
            this.buttonOpen.Text = "Open...";
            this.buttonOpen.UseVisualStyleBackColor = true;
            this.buttonOpen.Click += new EventHandler(this.OpenButton_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.buttonOpen);
            base.Controls.Add(this.panelLabelFileName);
            base.Controls.Add(this.labelFileNameCaption);
            base.Controls.Add(this.checkBoxLoop);
            base.Controls.Add(this.checkBoxIsEnabled);
            base.Name = "SignalReader";
            base.Size = new Size(0xe2, 0x17);
            base.ParentChanged += new EventHandler(this.UserControl_ParentChanged);
            base.Resize += new EventHandler(this.UserControl_Resize);
            this.panelLabelFileName.ResumeLayout(false);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        #region Public methods

        public void Start() {
            this.IsReaderEnabled = true;
        }

        /// <summary>
        /// Returns before the reader has stopped; Stopped signals the actual end of playback.
        /// </summary>
        public void StopRequest() {
            this.IsReaderEnabled = false;
        }

        /// <summary>
        /// Restores the previous file name when the open fails, so FileName and the label keep the
        /// last file that opened; the label is refreshed either way.
        /// </summary>
        public OpenResult OpenFile(string fileName) {
            string str = this.m_strFileName;
            this.m_strFileName = fileName;
            OpenResult result = this.OpenFileImpl();
            if (result != OpenResult.OK) {
                this.m_strFileName = str;
            }
            this.labelFileName.Text = this.m_strFileName;
            return result;
        }

        #endregion

        /// <summary>
        /// Opens the chosen file, then recomputes the label panel width for the new name.
        /// </summary>
        private void OpenButton_Click(object sender, EventArgs e) {
            OpenFileDialog dialog = new OpenFileDialog() {
                Filter = SignalReader.FileFilterString
            };
            if (dialog.ShowDialog() == DialogResult.OK) {
                this.OpenFile(dialog.FileName);
                this.UserControl_Resize(null, null);
            }
        }

        /// <summary>
        /// Handles the Run checkbox and disables the Open button while it is checked. When Start
        /// leaves m_thread null, the open failed: the box is unchecked with its handler detached,
        /// to avoid re-entry, and the label shows the file name.
        /// </summary>
        private void CheckBox_Changed(object sender, EventArgs e) {
            this.buttonOpen.Enabled = !this.checkBoxIsEnabled.Checked;
            if (this.checkBoxIsEnabled.Checked) {
                this.Start();
                if (this.m_thread == null) {
                    this.checkBoxIsEnabled.CheckedChanged -= new EventHandler(this.CheckBox_Changed);
                    this.checkBoxIsEnabled.Checked = false;
                    this.checkBoxIsEnabled.CheckedChanged += new EventHandler(this.CheckBox_Changed);
                    this.labelFileName.Text = this.m_strFileName;
                }
            }
            else {
                // Unchecking only requests a stop; the thread or timer finishes it.
                this.m_bIsRunningMustBeStopped = true;
            }
        }

        /// <summary>
        /// The file-name panel takes the width left over when everything would not fit, otherwise
        /// the label's preferred width. For example, with 65 + 50 + 26 + 75 = 216 of fixed width, a
        /// 226-wide control and a 40-wide name, 256 exceeds 226, so the panel gets 10.
        /// </summary>
        private void UserControl_Resize(object sender, EventArgs e) {
            if ((((this.checkBoxIsEnabled.Width + this.checkBoxLoop.Width) + this.labelFileNameCaption.Width) + this.labelFileName.PreferredWidth) + this.buttonOpen.Width > base.Width) {
                this.panelLabelFileName.Width = base.Width - (((this.checkBoxIsEnabled.Width + this.checkBoxLoop.Width) + this.labelFileNameCaption.Width) + this.buttonOpen.Width);
            }
            else {
                this.panelLabelFileName.Width = this.labelFileName.PreferredWidth;
            }
        }

        private void LoopingCheckBox_CheckedChanged(object sender, EventArgs e) {
            this.m_bIsLooping = this.checkBoxLoop.Checked;
        }

        /// <summary>
        /// Once the control is parented, m_bIsLooping is pushed into the checkbox with its handler
        /// detached, so a value set before placement shows in the UI.
        /// </summary>
        private void UserControl_ParentChanged(object sender, EventArgs e) {
            if (this.Parent != null) {
                this.checkBoxLoop.CheckedChanged -= new EventHandler(this.LoopingCheckBox_CheckedChanged);
                this.checkBoxLoop.Checked = this.m_bIsLooping;
                this.checkBoxLoop.CheckedChanged += new EventHandler(this.LoopingCheckBox_CheckedChanged);
            }
        }

        private CheckBox checkBoxIsEnabled;
        private CheckBox checkBoxLoop;
        private Label labelFileNameCaption;
        private Panel panelLabelFileName;
        private Label labelFileName;
        private Button buttonOpen;
        /// <summary>
        /// Layout of the 16 format bytes starting at byte 20 of a WAV header. Pack = 1 keeps the
        /// size at 16 with no padding, matching the file bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct WavInfo {
            public short sAudioFormat;
            public short sChannels;
            public int iSampleRate;
            public int iByteRate;
            public short sBlockAlign;
            public short sBitsPerSample;
        }

        [Description("Open result.")]
        public enum OpenResult {
            [Description("File opened successfully.")]
            OK,
            [Description("Signal reader is running.")]
            SignalReaderRunning,
            [Description("File is not accessible.")]
            FileNotAccessible,
            [Description("The extension is not one of the supported ones.")]
            UnknownExtension,
            [Description("WAV audio format must be PCM. Others will fail.")]
            UnknownWaveFormat,
            [Description("Installed license does not allow using SignalReader. Please contact support@chartvendor.example")]
            LicenseError
        }

        /// <summary>
        /// Produced by ReadAllData; TimeStamp is in seconds.
        /// </summary>
        [Description("Marker.")]
        public struct Marker {
            [Description("Type.")]
            public int Type;

            [Description("Time stamp.")]
            public double TimeStamp;
        }

        public enum FileFormat {
            Wav,
            Sid,
            Ssd
        }

        /// <summary>
        /// Outcome of one ReadI16 or ReadSingle call: all requested bundles read, fewer read
        /// because the file ended, fewer read because a marker follows, or a marker consumed with
        /// no samples. Only ReadSingle produces the two marker states.
        /// </summary>
        public enum ReadSampleBundlesStatus {
            AllSamplesRead,
            SamplesPartiallyReadEndOfFile,
            SamplesPartiallyReadMarkerNext,
            Marker
        }

        public enum WavHeaderReadResult {
            OK,
            InvalidWavFormat
        }
    }
}

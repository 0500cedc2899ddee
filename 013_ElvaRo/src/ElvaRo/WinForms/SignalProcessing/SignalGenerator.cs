/*
 * Implements a WinForms control that adds up sine, square, triangle, noise and swept-sine
 * components in real time and delivers blocks of samples through the DataGenerated event. A worker
 * thread or a UI timer polls the clock and works out how many samples are due since the start. It
 * then asks GenerateDataBase on this generator and on every slave for that many samples, in
 * parallel. Slaves never run their own loop: the master copies its rate and interval to them,
 * generates their data and raises one event whose array index 0 is the master. Component lists are
 * rebuilt from the tab-page tables under m_listComponentsLock, and a once-per-second timer pushes
 * list changes back into the tables. Each delivered block passes through a license check that can
 * replace it with zeros.
 */
namespace ElvaRo.WinForms.SignalProcessing
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using ElvaRo.Licensing;
    using ElvaRo.WinForms.SignalProcessing;
    using CSharpSignalToolsDemo;
    using SignalToolsExamples.DigitalFilterDesigned;
    using SignalToolsWinForms;
    using WelveLioTestAPI;

    /// <summary>
    /// Signal generator generates signal on-the-fly.
    /// Timing is based on computer's clock.
    /// </summary>
    [Serializable]
    [Description("Signal generator generates signal on-the-fly. Timing is based on computer's clock.")]
    public sealed class SignalGenerator : UserControl
    {
        /// <summary>
        /// Kept in a field so the exact delegate passed to CustomWeakEventAggregator.Subscribe in
        /// the constructor is the one the finalizer later passes to Unsubscribe.
        /// </summary>
        [field: NonSerialized]
        private Action<object, CustomDataEventArgs> m_debugEventHandler;

        /// <summary>
        /// Timer-mode sample counter: the total samples delivered since StartWithTimer. Only the
        /// index-0 GenerateDataBase call in TimerTickGenerateHaveLicense advances it.
        /// </summary>
        private long m_i64SamplesOutputtedTimerMode;
        /// <summary>
        /// DateTime ticks (100 ns units) captured at start. Each tick measures elapsed time from
        /// here, so the sample count follows wall-clock time rather than the number of timer ticks.
        /// </summary>
        private long m_i64StartTicksTimerMode;
        /// <summary>
        /// Output interval in ticks; 1 ms gives 10,000. A block is produced only once more than
        /// this has passed since the previous block.
        /// </summary>
        private long m_i64OutputIntervalTicksTimerMode;
        /// <summary>
        /// Tick reading of the last produced block; compared with the current reading to decide
        /// whether a new block is due.
        /// </summary>
        private long m_i64TicksLastOutputtedTimerMode;
        private long m_i64TicksNowTimerMode;
        /// <summary>
        /// Seconds per sample, 1 / sampling frequency; 0.0001 at the default 10,000 Hz.
        /// </summary>
        private double m_dSampleIntervalTimerMode;
        private double m_dTimeTimerMode;
        /// <summary>
        /// Non-null exactly while the generator counts as running, since Running and
        /// IsGeneratorEnabled only test it. It holds a Thread in thread mode, a Forms Timer in
        /// timer mode, or a plain object for a slave. StartGenerator returns early while it is set,
        /// so a second start is ignored.
        /// </summary>
        private object m_generatingTimerOrThread;

        /// <summary>
        /// Raised when new data has been generated.
        /// </summary>
        [field: NonSerialized]
        public event DataGeneratedEventHandler DataGenerated;

        /// <summary>
        /// Raised when the generator has started.
        /// </summary>
        [field: NonSerialized]
        public event StartedEventHandler Started;

        /// <summary>
        /// Raised when the generator has stopped.
        /// </summary>
        [field: NonSerialized]
        public event StoppedEventHandler Stopped;

        /// <summary>
        /// Shared by all instances and passed to LicenseChecker.Validate on every validation; set
        /// only through SetDeploymentKey.
        /// </summary>
        internal static string DeploymentKey = string.Empty;
        /// <summary>
        /// Set by SetDeploymentKey. It makes the next ExecutesFully call re-validate, and that call
        /// clears it again.
        /// </summary>
        internal static bool HasDeploymentKeyChanged = false;
        private static readonly object SetDeploymentKeyLock = new object();
        /// <summary>
        /// Starts at the logical processor count. The constructor lowers it to the count of
        /// processors in the process affinity mask when that count is positive and smaller.
        /// </summary>
        private int m_iCoreCount = Environment.ProcessorCount;

        /// <summary>
        /// Slaves that this generator produces data for. Their order fixes their row in the
        /// DataGenerated array: slave k lands at index k + 1. AddSlaveToMasterCurrent keeps entries
        /// unique.
        /// </summary>
        internal List<SignalGenerator> m_listSlaves = new List<SignalGenerator>();
        [field: NonSerialized]
        internal object m_listComponentsLock = new object();
        /// <summary>
        /// Non-null makes this generator a slave: StartGenerator then only marks it running, and
        /// DoHandleData never raises its events.
        /// </summary>
        internal SignalGenerator m_masterGenerator = null;
        /// <summary>
        /// Multiplies every summed sample, offsets included; a factor of 0.001 turns a sum of 1
        /// into 0.001.
        /// </summary>
        internal double m_dFactor = DefaultFactor;
        internal string m_strGeneratorName = "";
        internal bool m_bMultiCoreProcessing = true;
        /// <summary>
        /// Passed to InternalUtils.InvokeHandlers when events are raised from the worker thread; it
        /// can be changed only while not running.
        /// </summary>
        internal bool m_bThreadInvoking = false;
        internal ThreadType m_threadType = ThreadType.Thread;
        /// <summary>
        /// Milliseconds between output blocks, kept within 0..5000 by OutputInterval.
        /// </summary>
        internal uint m_uiOutputInterval = DefaultOutputInterval;
        internal uint m_uiSamplingFrequency = DefaultSamplingFrequency;
        /// <summary>
        /// Created empty in InitializeUI. GenerateDataBase enumerates this list and the square,
        /// sine and triangle lists without null checks, so these four must stay non-null while
        /// blocks are generated; the two sweep lists are null-checked.
        /// </summary>
        internal List<RandomNoiseComponent> m_listWaveFormRandomNoiseComponents;
        internal List<SquareComponent> m_listWaveFormSquareComponents;
        internal List<SineComponent> m_listWaveFormSineComponents;
        internal List<TriangleComponent> m_listWaveFormTriangleComponents;
        internal List<FrequencySineSweepComponent> m_listFrequencySweepSineComponents;
        internal List<AmplitudeSineSweepComponent> m_listAmplitudeSweepSineComponents;
        [field: NonSerialized]
        volatile bool m_bStopTimerOrThread = true;
        [NonSerialized]
        internal bool m_bExecutesFully;
        internal const int FeatureNumberSignalTools = 7;
        /// <summary>
        /// Buffer that LicenseChecker.Validate fills by reference. DoHandleData zeroes output
        /// whenever the byte at FeatureNumberSignalTools (index 7) is 0.
        /// </summary>
        internal byte[] m_featureNumbers = InternalUtils.CreateLicenseBuffer();
        private const string LicKeyFromReg = "(From local registry)";
        /// <summary>
        /// Error level from the last validation or debug event; int.MinValue until either arrives.
        /// DoHandleData zeroes blocks whenever it is above 0.
        /// </summary>
        private volatile int m_iAlfErrorLevel = int.MinValue;
        private object m_alfErrorLevelLock = new object();
        /// <summary>
        /// UWP key set through SetUwpDeveloperKey. A change sets m_hasUwpDeveloperKeyChanged, which
        /// forces the next ExecutesFully call to re-validate.
        /// </summary>
        static string m_uwpDeveloperKey = string.Empty;
        static bool m_hasUwpDeveloperKeyChanged = false;
        static object m_uwpDeveloperKeyLock = new object();
        /// <summary>
        /// True while UpdateUIFromWaveFormComponents pushes lists into the tables, so
        /// OnRowValidated does not rebuild the lists from half-filled tables.
        /// </summary>
        private bool m_bUpdatingUIFromWaveFormComponents = false;
        internal const double DefaultFactor = 1;
        internal const int DefaultOutputInterval = 1;
        internal const bool DefaultThreadInvoking = false;
        internal const ThreadType DefaultThreadType = ThreadType.Thread;
        internal const int DefaultSamplingFrequency = 10000;
        internal const bool DefaultIsGeneratorEnabled = false;
        /// <summary>
        /// Component counts seen by the last timerGuiUpdater_Tick; a different count there means
        /// components were added or removed and the tables need refreshing.
        /// </summary>
        private int m_iNoiseCount = 0;
        private int m_iSineCount = 0;
        private int m_iSquareCount = 0;
        private int m_iTriangleCount = 0;
        private int m_iFrequencySineSweepCount = 0;
        private int m_iAmplitudeSineSweepCount = 0;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelComponents;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripLabel toolStripLabelFactor;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxFactor;
        private System.Windows.Forms.ToolStripButton toolStripButtonStart;
        private System.Windows.Forms.ToolStripButton toolStripButtonStop;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxOutputInterval;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxSampFreq;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.TabControl tabControlWaveForm;
        private System.Windows.Forms.TabPage tabPageSine;
        private System.Windows.Forms.TabPage tabPageSquare;
        private System.Windows.Forms.TabPage tabPageTriangle;
        private System.Windows.Forms.TabPage tabPageNoise;
        private System.Windows.Forms.TabPage tabPageSineFreqSweeps;
        private System.Windows.Forms.TabPage tabPageSineAmpSweeps;
        private System.Windows.Forms.TabPage tabPageAll;
        private wavetable userControlSineTable;
        private square userControlSquareTable;
        private triangle userControlTriangleTable;
        private noise userControlNoiseTable;
        private FrequencySweepUserControl userControlFrequencySweepTable;
        private AmplitudeSweepUserControl userControlAmplitudeSweepTable;
        private System.Windows.Forms.Timer timerGuiUpdater;

        /// <summary>
        /// Win32 SetParent, used by SetParentWindow to attach this control's window under an
        /// arbitrary window handle.
        /// </summary>
        [DllImport("User32.dll")]
        internal static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        private delegate void DataHandlerDelegate(ref double[][] data, double time);


        #region Public static methods
        /// <summary>
        /// Sets the deployment key for the control.
        /// </summary>
        /// <param name="deploymentKey">The deployment key.</param>
        public static void SetDeploymentKey(string deploymentKey)
        {
            // The lock keeps concurrent callers from interleaving, so the key and its change flag
            // are always written as a pair.
            lock (SetDeploymentKeyLock)
            {
                // A null or empty key skips validation and is stored as given, clearing any
                // previous key.
                if (!string.IsNullOrEmpty(deploymentKey))
                {
                    if (!LicenseChecker.IsDeployable(deploymentKey))
                    {
                        // A rejected key throws before any assignment, so the previous key and
                        // flag stay as they were.
                        throw new ArgumentException("Not a deployment key");
                    }
                }

                DeploymentKey = deploymentKey;
                // Any instance's next ExecutesFully call sees this, re-validates with the new key
                // and clears the flag.
                HasDeploymentKeyChanged = true;
            }
        }

        /// <summary>
        /// For UWP only. Set developer specific developer key.
        /// </summary>
        /// <param name="uwpDeveloperKey"></param>
        public static void SetUwpDeveloperKey(string uwpDeveloperKey)
        {
            lock (m_uwpDeveloperKeyLock)
            {
                // Only a real change sets the flag, so passing the same key again triggers no
                // re-validation.
                if (uwpDeveloperKey != m_uwpDeveloperKey)
                {
                    m_uwpDeveloperKey = uwpDeveloperKey;
                    m_hasUwpDeveloperKeyChanged = true;
                }
            }
        }
        #endregion


        #region Constructors and destructors

        /// <summary>
        /// Public constructor. Creates a new Signal Generator.
        /// </summary>
        public SignalGenerator()
        {
            // The delegate is stored before subscribing so that the finalizer unsubscribes the
            // same object.
            m_debugEventHandler = this.DoDebugEvent;
            CustomWeakEventAggregator.Subscribe(m_debugEventHandler);
            // Must run first: it creates the child controls and the six component lists that every
            // other member uses.
            this.InitializeUI();

            // For example, ProcessorCount 8 with affinity mask 0b1111 gives 4 and the generator
            // records 4 cores. A result of 0 leaves the count at 8.
            int iCpuCountFromAffinity = GetCPUCount();

            if (iCpuCountFromAffinity > 0 && iCpuCountFromAffinity < this.m_iCoreCount)
                this.m_iCoreCount = iCpuCountFromAffinity;

            // The GUI update timer compares list counts against these, so starting from zero makes
            // the first tick after components appear refresh the tables.
            this.m_iNoiseCount = 0;
            this.m_iSineCount = 0;
            this.m_iSquareCount = 0;
            this.m_iTriangleCount = 0;
            this.m_iFrequencySineSweepCount = 0;
            this.m_iAmplitudeSineSweepCount = 0;
            this.m_bUpdatingUIFromWaveFormComponents = false;
        }

        /// <summary>
        /// Finalizer; it removes the weak-event subscription made in the constructor.
        /// </summary>
        ~SignalGenerator()
        {
            CustomWeakEventAggregator.Unsubscribe(m_debugEventHandler);
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Returns a String that represents the current Object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "SignalGenerator";
        }

        /// <summary>
        /// Returns the count of cores used in generation.
        /// </summary>
        private int GetUsedCoreCount()
        {
            // With multicore processing off, one core is reported regardless of the affinity-based
            // count.
            if (this.m_bMultiCoreProcessing)
                return this.m_iCoreCount;
            return 1;
        }

        /// <summary>
        /// Returns the count of enabled waveform components.
        /// </summary>
        int TimesTickN_GetComponentCount()
        {
            // Counts through each component's Enabled property. Both start paths refuse to launch
            // anything when the result is 0.
            int iCount = 0;
            var listSines = this.m_listWaveFormSineComponents;
            if (listSines != null)
            {
                foreach (SineComponent component in listSines)
                {
                    if (component.Enabled)
                        iCount++;
                }
            }

            var listSquares = this.m_listWaveFormSquareComponents;
            if (listSquares != null)
            {
                foreach (SquareComponent component in listSquares)
                {
                    if (component.Enabled)
                        iCount++;
                }
            }

            var listTriangles = this.m_listWaveFormTriangleComponents;
            if (listTriangles != null)
            {
                foreach (TriangleComponent component in listTriangles)
                {
                    if (component.Enabled)
                        iCount++;
                }
            }

            var listNoise = this.m_listWaveFormRandomNoiseComponents;
            if (listNoise != null)
            {
                foreach (RandomNoiseComponent component in listNoise)
                {
                    if (component.Enabled)
                        iCount++;
                }
            }

            var listSinesFrequency = this.m_listFrequencySweepSineComponents;
            if (listSinesFrequency != null)
            {
                foreach (FrequencySineSweepComponent component in listSinesFrequency)
                {
                    if (component.Enabled)
                        iCount++;
                }
            }

            var listSinesAmplitude = this.m_listAmplitudeSweepSineComponents;
            if (listSinesAmplitude != null)
            {
                foreach (AmplitudeSineSweepComponent component in listSinesAmplitude)
                {
                    if (component.Enabled)
                        iCount++;
                }
            }

            return iCount;
        }

        /// <summary>
        /// Private method. Starts this generator if it hasn't already been started.
        /// </summary>
        internal void StartGenerator()
        {
            // Already running, or marked as a running slave: a repeated start is ignored.
            if (this.m_generatingTimerOrThread != null)
                return;

            // Cleared before slaves and the loop start, so the worker loop condition already holds
            // on its first check.
            this.m_bStopTimerOrThread = false;

            // A slave's samples come from its master's loop, so a non-null placeholder is all a
            // slave needs to report Running.
            if (m_masterGenerator != null)
            {
                // this generator is a slave, it's generated by the master and merely gets the results (with DataGenerated event)
                this.m_generatingTimerOrThread = new object();
            }
            else
            {
                // Slaves take the master's rate and interval so that all rows of a block have the
                // same length and time base. Each slave's StartGenerator only sets its
                // placeholder.
                foreach (SignalGenerator other in this.m_listSlaves)
                {
                    other.m_uiSamplingFrequency = this.m_uiSamplingFrequency;
                    other.m_uiOutputInterval = this.m_uiOutputInterval;
                    other.StartGenerator();
                }

                // ThreadType picks the loop: a dedicated polling thread, or a Forms timer whose
                // ticks run on the UI thread.
                if (this.m_threadType == ThreadType.Thread)
                {
                    StartWithWorkerThread();
                }
                else
                {
                    StartWithTimer();
                }
            }
        }

        private bool StartWithWorkerThread()
        {
            // With no enabled component nothing is launched and this generator stays not running.
            // Slaves started just before remain marked running until StopGenerator reaches them.
            if (TimesTickN_GetComponentCount() < 1)
                return false;

            // startup thread
            Thread workerThread = new Thread(this.ThreadFunctionGenerate);
            workerThread.Name = "Signal Generator";
            // Stored before Start, so Running is already true when the thread begins and a
            // concurrent StartGenerator returns early.
            this.m_generatingTimerOrThread = workerThread;
            workerThread.Start();
            return true;
        }

        private bool StartWithTimer()
        {
            // Guards against a timer already existing; StartGenerator performs the same check
            // first.
            if (this.m_generatingTimerOrThread != null)
                return false;

            if (TimesTickN_GetComponentCount() < 1)
                return false;

            // timer settings 
            this.m_i64StartTicksTimerMode = DateTime.Now.Ticks;
            // With the default 1 ms interval this gives 10,000 ticks.
            this.m_i64OutputIntervalTicksTimerMode = TimeSpan.FromMilliseconds(this.m_uiOutputInterval).Ticks;
            this.m_i64TicksLastOutputtedTimerMode = this.m_i64StartTicksTimerMode;
            // The rate is fixed here for the time stamps, and SamplingFrequency rejects values of
            // 0 or less, so the division has a positive divisor.
            this.m_dSampleIntervalTimerMode = 1.0 / this.m_uiSamplingFrequency;
            this.m_i64SamplesOutputtedTimerMode = 0;
            this.m_dTimeTimerMode = this.m_dSampleIntervalTimerMode;

            // startup timer 
            System.Windows.Forms.Timer timerGenerating = new System.Windows.Forms.Timer();
            // OutputInterval accepts 0, but a Forms timer needs an interval of at least 1 ms, so 0
            // runs the timer at 1 ms.
            if (this.m_uiOutputInterval < 1)
                timerGenerating.Interval = 1;
            else
                timerGenerating.Interval = (int)this.m_uiOutputInterval;
            // The first tick goes to TimerTickGenerate, which raises Started and then switches the
            // timer to the regular handler.
            timerGenerating.Tick += new EventHandler(this.TimerTickGenerate);
            this.m_generatingTimerOrThread = timerGenerating;
            timerGenerating.Start();
            return true;
        }

        /// <summary>
        /// Private method. Stops this generator if it hasn't already stopped.
        /// </summary>
        internal void StopGenerator()
        {
            // A slave only clears its placeholder so that Running turns false. Its master keeps
            // generating its row as long as it stays in the master's slave list.
            if (this.m_masterGenerator != null)
            {
                m_generatingTimerOrThread = null;
                // Returns before touching the stop flag, which a slave's master controls.
                return;
            }

            // stop all slaves also
            foreach (SignalGenerator other in this.m_listSlaves)
                other.StopGenerator();

            // setting this flag stops feeding of data; the thread may take some time to exit after this
            this.m_bStopTimerOrThread = true;
        }

        /// <summary>
        /// Worker-thread loop. It raises Started once (master only), then repeatedly produces a
        /// block whenever the output interval has elapsed, until the stop flag is set or an
        /// exception occurs, and finally clears the running marker and raises Stopped.
        /// </summary>
        private void ThreadFunctionGenerate()
        {
            if (m_masterGenerator == null)
            {
                // The StartedEventArgs carry the sampling frequency and the number of rows per
                // block, which is the slave count plus one.
                InternalUtils.InvokeHandlers(this, this.m_bThreadInvoking, Started, new StartedEventArgs(this.m_uiSamplingFrequency, 32, m_listSlaves.Count + 1));
            }

            long ticksStart = DateTime.Now.Ticks;
            // Rate and interval are read once here, so changing them while the thread runs takes
            // effect only after a restart.
            long ticksOutputInterval = TimeSpan.FromMilliseconds(this.m_uiOutputInterval).Ticks;

            long ticksNow;
            long ticksLastOutputted = ticksStart;
            long samplesOutputted;
            double tempSampleRate = this.m_uiSamplingFrequency;
            double dSampleInterval;
            dSampleInterval = 1.0 / tempSampleRate;
            samplesOutputted = 0;
            // Polls about once per millisecond because of the Thread.Sleep(1) at the end of each
            // pass.
            while (m_bStopTimerOrThread == false)
            {
                try
                {
                    ticksNow = DateTime.Now.Ticks;
                    // Strictly greater: at a 1 ms interval a block is due only once more than
                    // 10,000 ticks have passed since the last one.
                    if (ticksNow - ticksLastOutputted > ticksOutputInterval)
                    {
                        // do this
                        long tempSamplesRelativeToStart = (long)(TimeSpan.FromTicks(ticksNow - ticksStart).TotalSeconds * tempSampleRate);
                        // Samples due minus samples already sent. At 10,000 Hz, 12.5 ms after
                        // start 125 samples are due; with 100 sent, 25 are requested. Late
                        // wake-ups are caught up in the next block rather than lost, and a result
                        // of 0 or less makes GenerateDataBase return an empty row.
                        int iSamplesRequestedFromSignalGenerator = (int)(tempSamplesRelativeToStart - samplesOutputted);
                        // Time of the block's first sample. With 100 samples sent at 10 kHz it is
                        // 101 × 0.0001 = 0.0101 s, matching valueT of sample 0 in
                        // GenerateDataBase.
                        double tempTime = (samplesOutputted + 1) * dSampleInterval;

                        // generate
                        int iCount = 1 + m_listSlaves.Count;
                        // One row per generator: row 0 for this generator, then one for each slave
                        // in list order.
                        double[][] data = new double[iCount][];
                        // Every generator starts from the master's count, so all rows cover the
                        // same sample times.
                        long tempStart = samplesOutputted;
                        List<SignalGenerator> generators = new List<SignalGenerator>(iCount);
                        generators.Add(this);
                        generators.AddRange(m_listSlaves);
                        // Generators run in parallel, and each lambda gets its own copy of the
                        // start count. Only index 0 writes the advanced value back, so the counter
                        // moves once per block: by the requested count, or not at all when that
                        // count was 0 or less.
                        Parallel.For(0, iCount, i =>
                        {
                            long start = tempStart;
                            data[i] = generators[i].GenerateDataBase(iSamplesRequestedFromSignalGenerator, ref start, dSampleInterval);
                            if (i == 0)
                                samplesOutputted = start;
                        });
                        // Re-checked after generation so that no block is delivered once a stop
                        // has been requested during the parallel work.
                        if (m_bStopTimerOrThread == false)
                            DoHandleData(data, tempTime, false);

                        // actions at the end of this round
                        ticksLastOutputted = ticksNow;
                    }
                    // Yields the CPU between polls; this sleep, not the output interval, sets how
                    // often the clock is read.
                    Thread.Sleep(1);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // ThreadAbortException can be thrown by the runtime
                    //  under weird conditions. If we don't reset the abort request
                    // the exception will be rethrown at the end of the catch block.
                    Thread.ResetAbort();
                    // Thread.ResetAbort keeps the abort from being rethrown; setting the flag then
                    // ends the loop normally, so cleanup and Stopped still run.
                    m_bStopTimerOrThread = true;
                }
                catch
                {
                    // Any other exception from generation or from an event handler also ends the
                    // loop, followed by the same cleanup.
                    m_bStopTimerOrThread = true;
                }
            }

            // Cleared only after the loop exits, so StartGenerator cannot launch a second thread
            // while this one is still finishing.
            m_generatingTimerOrThread = null;

            if (m_masterGenerator == null)
            {
                // Only the master raises Stopped; slaves get no event of their own.
                InternalUtils.InvokeHandlers(this, this.m_bThreadInvoking, this.Stopped);
            }
        }
        /// <summary>
        /// Delivers one block to DataGenerated. dInterval actually carries the time of the block's
        /// first sample. callFromTimer selects a direct call on the UI thread or
        /// InternalUtils.InvokeHandlers from the worker thread.
        /// </summary>
        private void DoHandleData(double[][] data, double dInterval, bool callFromTimer)
        {
            // Drops the block if a stop was requested after generation.
            if (m_bStopTimerOrThread == true)
                return;

            int iAlfErrorLevel;
            // Returns the cached result unless validation has not succeeded yet or a key has
            // changed; the out value is the latest error level.
            ExecutesFully(this, out iAlfErrorLevel);
            // Any of the three conditions replaces the data with zero-filled rows of the same
            // shape, for example two rows of 25 zeros for a master and one slave. Reading data[0]
            // relies on callers always passing at least one row, which both callers do.
            if (!m_bExecutesFully || iAlfErrorLevel > 0 || m_featureNumbers[FeatureNumberSignalTools] == 0)
            {
                // clear buffers      
                int length1 = data.Length;
                int length2 = data[0].Length;
                data = new double[length1][];
                for (int i = 0; i < length1; i++)
                    data[i] = new double[length2];
            }

            // Timer ticks already run on the UI thread, so the event is raised directly;
            // ThreadInvoking matters only on the thread path.
            if (callFromTimer)
            {
                // Slaves never raise DataGenerated; their rows reach subscribers through the
                // master's event.
                if (this.DataGenerated != null && (m_masterGenerator == null))
                {
                    DataGenerated(new DataGeneratedEventArgs(data, dInterval, DataGeneratedStatus.Ok));
                }
            }
            else
            {
                if (this.DataGenerated != null && (m_masterGenerator == null))
                {
                    InternalUtils.InvokeHandlers(this, this.m_bThreadInvoking, DataGenerated, new DataGeneratedEventArgs(data, dInterval, DataGeneratedStatus.Ok));
                }
            }
        }
        /// <summary>
        /// Returns whether a valid license was obtained. The validation is reused until it has
        /// succeeded once and no deployment or UWP key has changed since; otherwise the embedded
        /// license resource is read and passed to LicenseChecker.Validate again.
        /// </summary>
        internal bool ExecutesFully(object siganlGeneratorInstance, out int iAlfErrorLevel)
        {
            // The cached path reports the stored error level, which DoDebugEvent may have updated
            // since the last validation.
            iAlfErrorLevel = m_iAlfErrorLevel;

            if (!m_bExecutesFully || HasDeploymentKeyChanged || m_hasUwpDeveloperKeyChanged)
            {
                // Validation is told whether the control runs inside a designer.
                bool isDesignTime = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
                CustomLicense lic = null;
                try
                {
                    var an = Assembly.GetAssembly(this.GetType());
                    string mrsName = InternalUtils.ResourcePrefix + ".ElvaRo.WinForms.SignalProcessing.SignalTools.liclic";

                    byte[] mrs;
                    // The manifest resource stream is read whole into a byte array for the
                    // validator.
                    using (Stream stream = an.GetManifestResourceStream(mrsName)!)
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            mrs = reader.ReadBytes((int)reader.BaseStream.Length);
                        }
                    }

                    DateTime expiryDate;
                    // Validate fills the error level, an expiry date and the feature buffer by
                    // reference; a non-null result means a license was obtained.
                    lic = LicenseChecker.Validate(siganlGeneratorInstance.GetType(),
                        new LicenseInstance(siganlGeneratorInstance, DeploymentKey, isDesignTime),
                        mrs,
                        out iAlfErrorLevel, out expiryDate, ref m_featureNumbers, null, false);
                    // The same lock as DoDebugEvent, so the two writers of the error level do not
                    // interleave.
                    lock (m_alfErrorLevelLock)
                    {
                        this.m_iAlfErrorLevel = iAlfErrorLevel;
                    }
                }
                catch
                {
                }
                // The change flags are cleared even when validation threw. Because lic then stays
                // null and m_bExecutesFully becomes false, the next call validates again anyway.
                HasDeploymentKeyChanged = false;
                m_hasUwpDeveloperKeyChanged = false;
                // A thrown exception leaves lic null, so any failure counts as not licensed.
                m_bExecutesFully = lic != null;
            }
            return m_bExecutesFully;
        }
        /// <summary>
        /// Handler for the weak event aggregator. It stores the event's Data1 as the error level,
        /// and from the next block on DoHandleData zeroes output whenever that value is positive.
        /// </summary>
        private void DoDebugEvent(object sender, CustomDataEventArgs e)
        {
            lock (m_alfErrorLevelLock)
            {
                this.m_iAlfErrorLevel = e.Data1;
            }
        }

        #region GenerateDataBase
        /// <summary>
        /// Computes iSamples samples starting one sample after *rsamplesOutputted. Each sample is
        /// the sum of every enabled component at that sample's absolute time, scaled by m_dFactor,
        /// and the caller's counter is advanced by iSamples at the end.
        /// </summary>
        private double[] GenerateDataBase(int iSamples, ref long rsamplesOutputted, double sampleInterval)
        {
            // Happens when less than one sample period has elapsed, or when the clock reading went
            // backwards; the counter is left unchanged.
            if (iSamples <= 0)
                return new double[0];
            double[] output;
            try
            {
                // On OutOfMemoryException it collects once and retries; a second failure
                // propagates to the caller.
                output = new double[iSamples];
            }
            catch (OutOfMemoryException)
            {
                GC.Collect();
                output = new double[iSamples];
            }

            // Held for the whole block, parallel loop included, so CreateWaveformCompsFromUI waits
            // rather than clearing lists while they are in use.
            lock (this.m_listComponentsLock)
            {
                // sines
                {
                    var listSines = this.m_listWaveFormSineComponents;
                    // Two passes, first counting and then filling, produce arrays exactly the size
                    // of the enabled set. They are read through the m_bEnabled field, and the
                    // parallel loop indexes these fixed arrays instead of the lists.
                    int iCount = 0;
                    foreach (SineComponent sine in listSines)
                    {
                        if (sine.m_bEnabled == true)
                            iCount++;
                    }
                    SineComponent[] sines = new SineComponent[iCount];
                    int i = 0;
                    foreach (SineComponent sine in listSines)
                    {
                        if (sine.m_bEnabled == true)
                            sines[i++] = sine;
                    }

                    // squares
                    var listSquares = this.m_listWaveFormSquareComponents;
                    iCount = 0;
                    foreach (SquareComponent square in listSquares)
                    {
                        if (square.m_bEnabled == true)
                            iCount++;
                    }
                    SquareComponent[] squares = new SquareComponent[iCount];
                    i = 0;
                    foreach (SquareComponent square in listSquares)
                    {
                        if (square.m_bEnabled == true)
                            squares[i++] = square;
                    }

                    // triangles
                    var listTriangles = this.m_listWaveFormTriangleComponents;
                    iCount = 0;
                    foreach (TriangleComponent triangle in listTriangles)
                    {
                        if (triangle.m_bEnabled == true)
                            iCount++;
                    }
                    TriangleComponent[] triangles = new TriangleComponent[iCount];
                    i = 0;
                    foreach (TriangleComponent triangle in listTriangles)
                    {
                        if (triangle.m_bEnabled == true)
                            triangles[i++] = triangle;
                    }

                    // noises
                    var listNoises = this.m_listWaveFormRandomNoiseComponents;
                    iCount = 0;
                    foreach (RandomNoiseComponent noise in listNoises)
                    {
                        if (noise.m_bEnabled == true)
                            iCount++;
                    }
                    RandomNoiseComponent[] noises = new RandomNoiseComponent[iCount];
                    i = 0;
                    foreach (RandomNoiseComponent noise in listNoises)
                    {
                        if (noise.m_bEnabled == true)
                            noises[i++] = noise;
                    }

                    // frequency sweep sine
                    var listFrequencySweeps = this.m_listFrequencySweepSineComponents;
                    iCount = 0;
                    // Only the two sweep lists are null-checked; a null sweep list simply
                    // contributes no components.
                    if (listFrequencySweeps != null)
                    {
                        foreach (FrequencySineSweepComponent sineSweep in listFrequencySweeps)
                        {
                            if (sineSweep.m_bEnabled == true)
                                iCount++;
                        }
                    }
                    FrequencySineSweepComponent[] frequencySweepSine = new FrequencySineSweepComponent[iCount];
                    int j = 0;
                    if (listFrequencySweeps != null)
                    {
                        foreach (FrequencySineSweepComponent sineSweep in listFrequencySweeps)
                        {
                            if (sineSweep.m_bEnabled == true)
                                frequencySweepSine[j++] = sineSweep;
                        }
                    }

                    // amplitude sweep sine
                    var listAmplitudeSweep = this.m_listAmplitudeSweepSineComponents;
                    iCount = 0;
                    if (listAmplitudeSweep != null)
                    {
                        foreach (AmplitudeSineSweepComponent sineSweep in listAmplitudeSweep)
                        {
                            if (sineSweep.m_bEnabled == true)
                                iCount++;
                        }
                    }
                    AmplitudeSineSweepComponent[] amplitudeSweepSine = new AmplitudeSineSweepComponent[iCount];
                    j = 0;
                    if (listAmplitudeSweep != null)
                    {
                        foreach (AmplitudeSineSweepComponent sineSweep in listAmplitudeSweep)
                        {
                            if (sineSweep.m_bEnabled == true)
                                amplitudeSweepSine[j++] = sineSweep;
                        }
                    }

                    Random random = null;
                    // One Random is created per block and only when noise is present; every
                    // parallel task shares it through GetRandomValue.
                    if (noises.Length > 0)
                        random = new Random();

                    // A ref parameter cannot be used inside a lambda, so the start count is copied
                    // into a local that the parallel body can capture.
                    long samplesOutputted = rsamplesOutputted;
                    // Samples are computed independently from their absolute time, so the order in
                    // which parallel iterations run does not change any deterministic component.
                    Parallel.For(0, iSamples, jj =>
                    {
                        double tempSample;
                        // Absolute time of this sample. In the first block at 10 kHz, sample 0 is
                        // at (0 + 0 + 1) × 0.0001 = 0.0001 s, so t = 0 itself is never produced.
                        double valueT = (samplesOutputted + jj + 1) * sampleInterval;
                        double sum = 0;

                        // sines
                        for (int j1 = 0; j1 < sines.Length; j1++)
                        {
                            SineComponent sineChannel;
                            sineChannel = sines[j1];
                            // The delay in ms is converted to seconds and shifts the wave later.
                            // At 50 Hz, a 5 ms delay gives sin(2π·50·(t − 0.005)), a quarter
                            // period behind.
                            sum += sineChannel.m_dOffset + sineChannel.m_dAmplitude * Math.Sin(2 * Math.PI * sineChannel.m_dFrequency * (valueT - sineChannel.m_dDelayMs / 1000));
                        }

                        // noises
                        for (int j1 = 0; j1 < noises.Length; j1++)
                        {
                            var noiseChannel = noises[j1];
                            // System.Random is not safe for concurrent use, so each draw from the
                            // shared instance is locked; which sample gets which draw varies
                            // between runs.
                            lock (random)
                                sum += noiseChannel.GetRandomValue(random);
                        }

                        // squares
                        for (int j1 = 0; j1 < squares.Length; j1++)
                        {
                            var squareChannel = squares[j1];
                            // Phase within the period is compared with symmetry × period. At 50 Hz
                            // with symmetry 0.25 the period is 0.02 s and the level is high while
                            // the phase is below 0.005 s. The amplitude's sign is ignored. The C#
                            // % operator keeps the sign of the dividend, so before the delay has
                            // elapsed the phase is negative and the level stays high.
                            if ((valueT - squareChannel.m_dDelayMs / 1000) % (1 / squareChannel.m_dFrequency) < squareChannel.m_dSymmetry / squareChannel.m_dFrequency)
                                sum += squareChannel.m_dOffset + Math.Abs(squareChannel.m_dAmplitude);
                            else
                                sum += squareChannel.m_dOffset - Math.Abs(squareChannel.m_dAmplitude);
                        }

                        // triangles
                        for (int j1 = 0; j1 < triangles.Length; j1++)
                        {
                            var triangleChannel = triangles[j1];

                            // Period in seconds; t is the delayed time folded into one period.
                            double T = 1 / triangleChannel.m_dFrequency;
                            double t = (valueT - triangleChannel.m_dDelayMs / 1000) % T;
                            // K is the duration of the first and last segments; the middle segment
                            // lasts T − 2K. Symmetry 0.5 gives K = T/4.
                            double K = triangleChannel.m_dSymmetry * T / 2;

                            double y12, y3, x12, x3;
                            // Each branch sets the two endpoints (x3, y3) and (x12, y12) of a
                            // straight segment in x = t − T/2 coordinates. This first one rises
                            // from 0 at t = 0 to +A at t = K. At 10 Hz, A = 1 and symmetry 0.5: T
                            // = 0.1 and K = 0.025, so t = 0.0125 lies halfway and gives 0.5.
                            if (t <= K)
                            {
                                y12 = triangleChannel.m_dAmplitude;
                                y3 = 0;
                                x12 = -T / 2 + K;
                                x3 = -T / 2;
                            }
                            else if (t <= T - K)
                            {
                                // Middle segment: falls from +A at t = K to −A at t = T − K. With
                                // symmetry 1, K = T/2 and this branch is never reached.
                                y3 = triangleChannel.m_dAmplitude;
                                y12 = -triangleChannel.m_dAmplitude;
                                x3 = -T / 2 + K;
                                x12 = T / 2 - K;
                            }
                            else
                            {
                                // Last segment: rises from −A at t = T − K back to 0 at t = T,
                                // closing the period where the first segment starts.
                                y3 = 0;
                                y12 = -triangleChannel.m_dAmplitude;
                                x3 = T / 2;
                                x12 = T / 2 - K;
                            }

                            double y;
                            double x = t - T / 2;
                            // A zero-width segment occurs with symmetry 0 (K = 0) at t = 0. It
                            // would divide by zero, so the sample is taken as 0.
                            if (x12 - x3 == 0)
                                y = 0;
                            else
                                y = (y12 - y3) / (x12 - x3) * (x - x3) + y3;

                            // Linear interpolation between the chosen endpoints, plus the offset.
                            sum += y + triangleChannel.m_dOffset;
                        }

                        // frequency sweep
                        for (int j1 = 0; j1 < frequencySweepSine.Length; j1++)
                        {
                            var sinSweepC = frequencySweepSine[j1];

                            // The sweep duration in seconds; t restarts at 0 every T seconds, so
                            // the sweep repeats.
                            var T = sinSweepC.m_dDurationMs / 1000;
                            var t = valueT % T;
                            var f1 = sinSweepC.m_dFrequencyFrom;
                            var f2 = sinSweepC.m_dFrequencyTo;

                            // The phase π(f2 − f1)t²/T + 2πf1·t has instantaneous frequency f1 +
                            // (f2 − f1)t/T, a linear chirp. Sweeping 100 to 200 Hz over 1 s gives
                            // 150 Hz at t = 0.5 s; at each restart the phase jumps back to 0.
                            sum += sinSweepC.m_dOffset + sinSweepC.m_dAmplitude * Math.Sin(Math.PI * (f2 - f1) / T * t * t + 2 * Math.PI * f1 * t);
                        }

                        // amplitude sweep
                        for (int j1 = 0; j1 < amplitudeSweepSine.Length; j1++)
                        {
                            var ampSweepC = amplitudeSweepSine[j1];

                            var T = ampSweepC.m_dDurationMs / 1000;
                            var t = valueT % T;
                            var f = ampSweepC.m_dFrequency;
                            var a1 = ampSweepC.m_dAmplitudeFrom;
                            var a2 = ampSweepC.m_dAmplitudeTo;

                            // Linear amplitude ramp that restarts every T. With a1 = 0, a2 = 2 and
                            // T = 2 s, valueT = 3 s gives t = 1 and a = 1.
                            var a = a1 + (a2 - a1) * t / T;

                            // The carrier uses valueT rather than t, so its phase runs on across
                            // ramp restarts and only the amplitude jumps.
                            sum += ampSweepC.m_dOffset + a * Math.Sin(2 * Math.PI * f * valueT);
                        }

                        // The factor scales the whole sum, offsets included.
                        tempSample = sum * m_dFactor;
                        output[jj] = tempSample;
                    });
                    // Advances the caller's counter by exactly the number of samples produced.
                    rsamplesOutputted += iSamples;
                }
            }
            return output;
        }
        #endregion

        /// <summary>
        /// Called on the first timer tick.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerTickGenerate(object sender, EventArgs e)
        {
            // First tick only. The sender must still be the stored timer; if a stop already
            // cleared the marker, nothing is raised.
            System.Windows.Forms.Timer timerGenerating = m_generatingTimerOrThread as System.Windows.Forms.Timer;
            if (timerGenerating != null)
            {
                StartedEventHandler started = this.Started;
                if (started != null)
                {
                    // Raised directly because timer ticks run on the UI thread.
                    started(new StartedEventArgs(this.m_uiSamplingFrequency, 32, m_listSlaves.Count + 1));
                }

                // The regular handler runs for this first tick too, so the first interval is not
                // skipped.
                TimerTickGenerateHaveLicense(sender, e);
                // switch to the regular tick handler
                timerGenerating.Tick -= TimerTickGenerate;
                // Later ticks go straight to the regular handler, and Started is not raised again.
                timerGenerating.Tick += TimerTickGenerateHaveLicense;
            }
        }
        /// <summary>
        /// Regular timer tick. It either shuts the timer down after a stop request, or produces a
        /// block when the output interval has elapsed, using the same sample arithmetic as the
        /// worker thread.
        /// </summary>
        private void TimerTickGenerateHaveLicense(object sender, EventArgs e)
        {
            // Stop path: the timer is stopped, unhooked and disposed, the running marker is
            // cleared, and the master raises Stopped, all on the UI thread.
            if (m_bStopTimerOrThread == true)
            {
                System.Windows.Forms.Timer timerGenerating = sender as System.Windows.Forms.Timer;
                if (timerGenerating != null)
                {
                    timerGenerating.Stop();
                    timerGenerating.Tick -= TimerTickGenerateHaveLicense;
                    timerGenerating.Dispose();
                }

                m_generatingTimerOrThread = null;

                if (m_masterGenerator == null)
                {
                    if (this.Stopped != null)
                        this.Stopped();

                }

                return;
            }

            this.m_i64TicksNowTimerMode = DateTime.Now.Ticks;
            // Same strict due test as the thread loop, using the fields set in StartWithTimer.
            if (this.m_i64TicksNowTimerMode - this.m_i64TicksLastOutputtedTimerMode > this.m_i64OutputIntervalTicksTimerMode)
            {
                // do this
                long tempSamplesRelativeToStart = (long)(TimeSpan.FromTicks(this.m_i64TicksNowTimerMode - this.m_i64StartTicksTimerMode).TotalSeconds * this.m_uiSamplingFrequency);
                // The count follows elapsed time, not tick count. If a tick arrives 16 ms after
                // the last block at 10 kHz, 160 samples are requested.
                int iSamplesRequestedFromSignalGenerator = (int)(tempSamplesRelativeToStart - this.m_i64SamplesOutputtedTimerMode);

                int iCount = 1 + m_listSlaves.Count;
                double[][] data = new double[iCount][];
                // Time of the block's first sample, computed before the counter advances.
                double tempTime = (this.m_i64SamplesOutputtedTimerMode + 1) * this.m_dSampleIntervalTimerMode;
                List<SignalGenerator> generators = new List<SignalGenerator>(iCount);
                generators.Add(this);
                generators.AddRange(m_listSlaves);
                long tempStart = this.m_i64SamplesOutputtedTimerMode;
                // Each generator's row is computed in parallel from the same start; only index 0
                // writes the advanced count back to the field.
                Parallel.For(0, iCount, i =>
                {
                    long start = tempStart;

                    data[i] = generators[i].GenerateDataBase(iSamplesRequestedFromSignalGenerator, ref start, this.m_dSampleIntervalTimerMode);
                    if (i == 0)
                        this.m_i64SamplesOutputtedTimerMode = start;
                });

                // The stop flag is checked again inside DoHandleData before anything is delivered.
                this.DoHandleData(data, tempTime, true);

                // actions at the end of this round
                this.m_i64TicksLastOutputtedTimerMode = this.m_i64TicksNowTimerMode;
            }
        }

        #region Public SignalGenerator Methods (aside from those needed for interface implementation)
        /// <summary>
        /// Generates a block of samples with this generator and all its slave generators.
        /// </summary>
        /// <param name="sampleCount">Count of output samples.</param>
        /// <returns>The generated signal of all the generators (index 0 is this generator, then the slaves).</returns>
        public double[][] GenerateBlock(int sampleCount)
        {
            // Produces one standalone block outside the running loop and raises no events. Every
            // generator starts at sample 0, so the first sample is at 1/fs and repeated calls give
            // the same deterministic components; slaves use the master's sample interval.
            double[][] result = new double[1 + m_listSlaves.Count][];
            int ii = 0;
            long start = 0;
            double tempSampleInterval = 1.0 / this.m_uiSamplingFrequency;
            result[ii++] = GenerateDataBase(sampleCount, ref start, tempSampleInterval);
            foreach (SignalGenerator sg in m_listSlaves)
            {
                // Each slave restarts at sample 0 because the previous call advanced start.
                start = 0;
                result[ii++] = sg.GenerateDataBase(sampleCount, ref start, tempSampleInterval);

            }
            return result;
        }

        /// <summary>
        /// Starts the generator.
        /// </summary>
        public void Start()
        {
            // Setting IsGeneratorEnabled to true calls StartGenerator.
            IsGeneratorEnabled = true;
        }

        /// <summary>
        /// Requests the generator to stop.
        /// </summary>
        public void StopRequest()
        {
            // Only sets the stop flag through IsGeneratorEnabled. Unlike StopGenerator it does not
            // go through the slaves, and the loop or timer notices the flag on its next check.
            IsGeneratorEnabled = false;
        }


        /// <summary>
        /// Add a Signal Generator (as slave instance) to the list of Signal Generators to be managed.
        /// </summary>
        internal void AddSlaveToMasterCurrent(SignalGenerator sg)
        {
            // Adding an existing slave again is ignored, so a slave never gets two rows.
            if (!this.m_listSlaves.Contains(sg))
            {
                this.m_listSlaves.Add(sg);
            }
        }

        /// <summary>
        /// Remove a generator from the list of slave generators.
        /// </summary>
        internal void RemoveSlaveFromMasterCurrent(SignalGenerator sg)
        {
            // Removing a generator that is not in the list has no effect.
            this.m_listSlaves.Remove(sg);
        }
        #endregion

        #region Properties We Must Implement
        /// <summary>
        /// Gets or sets the master generator of this generator.
        /// </summary>
        [Category("SignalGenerator")]
        [Description("The master generator whose slave this generator is.")]
        public SignalGenerator MasterGenerator
        {
            get
            {
                return m_masterGenerator;
            }
            set
            {
                // Assigning the generator itself only clears the master reference and returns,
                // without removing it from a previous master's list or enabling the buttons again.
                if (value != null && object.ReferenceEquals(value, this) == true)
                {
                    m_masterGenerator = null;
                    return;
                }

                // The hierarchy is one level deep: a generator that already has slaves throws
                // instead of becoming a slave.
                if (value != null)
                {
                    //only slave generators have master generator
                    if (this.m_listSlaves.Count > 0)
                    {
                        throw new Exception("Slave generator could not have its own dlaves");
                    }
                    // Besides storing the reference, the slave joins the master's list and
                    // disables its own Start and Stop buttons, since the master drives it.
                    m_masterGenerator = value;
                    value.AddSlaveToMasterCurrent(this);
                    this.SetTimeStartEnabled(false);
                    this.SetTimeStopEnabled(false);
                }
                else
                {
                    // Detaching removes this generator from its master's list, so later blocks no
                    // longer contain its row.
                    if (m_masterGenerator != null)
                    {
                        m_masterGenerator.RemoveSlaveFromMasterCurrent(this);
                        m_masterGenerator = null;
                    }
                    // The Start and Stop buttons are enabled again because this generator now runs
                    // on its own.
                    SetTimeStartEnabled(true);
                    SetTimeStopEnabled(true);
                }
            }
        }
        #endregion

        #endregion

        #region Properties
        [Category("SignalGenerator")]
        [Description("Sampling frequency. The count of output points calculated per second.")]
        [DefaultValue(DefaultSamplingFrequency)]
        public int SamplingFrequency
        {
            // Stored as uint; the setter admits only positive values, so the cast back to int
            // keeps the value.
            get { return (int)this.m_uiSamplingFrequency; }
            set
            {
                // Values of 0 or less are ignored, so -5 leaves the previous rate. An accepted
                // value also updates the combo text; a running worker thread keeps the rate it
                // read at start.
                if (value > 0)
                {
                    this.m_uiSamplingFrequency = (uint)value;
                    this.toolStripComboBoxSampFreq.Text = value.ToString();
                }
            }
        }

        [Category("SignalGenerator")]
        [Description("Thread type. Timer / auxliary thread operation.")]
        [DefaultValue(ThreadType.Thread)]
        public ThreadType ThreadType
        {
            get { return this.m_threadType; }
            set
            {
                // Changing the loop kind while running would leave a thread or timer of the other
                // kind in place, so it throws instead.
                if (!this.Running)
                {
                    this.m_threadType = value;
                }
                else
                {
                    throw new Exception("Can't change ThreadType while generator is running");
                }
            }
        }

        [Category("SignalGenerator")]
        [Description("Output interval in milliseconds.")]
        [DefaultValue(DefaultOutputInterval)]
        public int OutputInterval
        {
            get { return (int)this.m_uiOutputInterval; }
            set
            {
                // Clamped to 0..5000 ms: 7000 becomes 5000 and -3 becomes 0. At 0 the thread loop
                // produces a block whenever any time has passed, and the timer runs at 1 ms.
                if (value < 0)
                    value = 0;
                else if (value > 5000)
                    value = 5000;
                this.m_uiOutputInterval = (uint)value;
                SetOutputIntervalText(value.ToString());
            }
        }

        [Category("SignalGenerator")]
        [Description("General factor for output signal. Allows using millivolt (1E-3) range etc.")]
        [DefaultValue(DefaultFactor)]
        public double Factor
        {
            get { return m_dFactor; }
            set
            {
                m_dFactor = value;
                // The matching combo item is looked up by value.ToString(). When none matches, the
                // combo text is left unchanged while the factor still takes the new value.
                int index = this.toolStripComboBoxFactor.Items.IndexOf(value.ToString());
                if (index >= 0)
                {
                    this.toolStripComboBoxFactor.SelectedIndex = index;
                    toolStripComboBoxFactor.Text = value.ToString();
                }
                m_dFactor = value;
            }
        }

        [Category("SignalGenerator")]
        [Description("Waveform sine components.")]
        public List<SineComponent> WaveFormSines
        {
            get { return this.m_listWaveFormSineComponents; }
            set { this.m_listWaveFormSineComponents = value; }
        }

        [Category("SignalGenerator")]
        [Description("Waveform square components.")]
        public List<SquareComponent> WaveFormSquares
        {
            get { return this.m_listWaveFormSquareComponents; }
            set { this.m_listWaveFormSquareComponents = value; }
        }

        [Category("SignalGenerator")]
        [Description("Waveform triangle components.")]
        public List<TriangleComponent> WaveFormTriangles
        {
            get { return this.m_listWaveFormTriangleComponents; }
            set { this.m_listWaveFormTriangleComponents = value; }
        }

        [Category("SignalGenerator")]
        [Description("Waveform random noise components.")]
        public List<RandomNoiseComponent> WaveFormRandomNoises
        {
            get { return this.m_listWaveFormRandomNoiseComponents; }
            set { this.m_listWaveFormRandomNoiseComponents = value; }
        }


        [Category("SignalGenerator")]
        [Description("Waveform, frequency sine sweep components.")]
        public List<FrequencySineSweepComponent> WaveFormFrequencySineSweeps
        {
            get { return this.m_listFrequencySweepSineComponents; }
            set { this.m_listFrequencySweepSineComponents = value; }
        }

        [Category("SignalGenerator")]
        [Description("Waveform, amplitude sine sweep components.")]
        public List<AmplitudeSineSweepComponent> WaveFormAmplitudeSineSweeps
        {
            get { return this.m_listAmplitudeSweepSineComponents; }
            set { this.m_listAmplitudeSweepSineComponents = value; }
        }


        [Category("SignalGenerator")]
        [Description("Gets the state of this generator (running or not).")]
        public bool Running
        {
            // True while a thread, timer or slave placeholder is stored; it turns false only after
            // the loop or timer has actually finished.
            get { return this.m_generatingTimerOrThread != null; }
        }

        [Category("SignalGenerator")]
        [Description("Multicore processing.")]
        [DefaultValue(true)]
        public bool MultiCoreProcessing
        {
            get { return this.m_bMultiCoreProcessing; }
            set { this.m_bMultiCoreProcessing = value; }
        }

        [Category("SignalGenerator")]
        [Description("Gets or set selected page in signal generator UI.")]
        public SelectedPage SelectedPage
        {
            get { return (SelectedPage)this.tabControlWaveForm.SelectedIndex; }
            set { this.tabControlWaveForm.SelectedIndex = (int)value; }
        }

        [Category("SignalGenerator")]
        [Description("Gets or sets selected page index in UI.")]
        public int SelectedPageIndex
        {
            get { return this.tabControlWaveForm.SelectedIndex; }
            set { this.tabControlWaveForm.SelectedIndex = value; }
        }

        [Category("SignalGenerator")]
        [Description("Set this property to \"true\" if you want SignalGenerator instance to automatically synchronize GUI changes when new samples aregenerated (ThreadType is \"Thread\"). By setting it to \"false\" you need to do synchronization yourself. Note! If ThreadType is \"Timer\" value of this property has no effect.")]
        [DefaultValue(DefaultThreadInvoking)]
        public bool ThreadInvoking
        {
            get { return this.m_bThreadInvoking; }
            set
            {
                // Ignored while running, because the worker thread uses the value for its event
                // calls.
                if (this.m_generatingTimerOrThread == null)
                {
                    this.m_bThreadInvoking = value;
                }
            }

        }

        [Description("")]
        [Category("SignalGenerator")]
        [DefaultValue(DefaultIsGeneratorEnabled)]
        public bool IsGeneratorEnabled
        {
            // The getter reports the same state as Running. Setting true starts the generator and
            // its slaves; setting false only raises the stop flag.
            get { return this.m_generatingTimerOrThread != null; }
            set
            {
                if (value == true)
                {
                    this.StartGenerator();
                }
                else
                {
                    this.m_bStopTimerOrThread = true;
                }
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Controls are created before the list-change events are hooked up, and the six lists
        /// start empty. The GUI update timer starts here, so table refresh runs even when no
        /// generation is taking place.
        /// </summary>
        private void InitializeUI()
        {
            this.InitializeComponent();
            this.m_listWaveFormRandomNoiseComponents = new List<RandomNoiseComponent>();
            this.m_listWaveFormSineComponents = new List<SineComponent>();
            this.m_listWaveFormSquareComponents = new List<SquareComponent>();
            this.m_listWaveFormTriangleComponents = new List<TriangleComponent>();
            this.m_listFrequencySweepSineComponents = new List<FrequencySineSweepComponent>();
            this.m_listAmplitudeSweepSineComponents = new List<AmplitudeSineSweepComponent>();
            this.userControlSineTable.SineComponentsChanged += new wavetable.SineComponentsChangedHandler(UserControlSineTable_SinesChanged);
            this.userControlSquareTable.SquaresChanged += new square.SquaresChangedHandler(UserControlSquareTable_SquaresChanged);
            this.userControlTriangleTable.TriangleComponentsChanged += new triangle.TriangleComponentsChangedHandler(UserControlTriangleTable_TrianglesChanged);
            this.userControlNoiseTable.ComponentsChanged += new noise.ComponentsChangedEventHandler(UserControlNoiseTable_NoisesChanged);
            this.userControlFrequencySweepTable.SineSweepListChanged += new FrequencySweepUserControl.SineSweepListChangedEventHandler(UserControlFrequencySweepTable_FrequencySinSweepChanged);
            this.userControlAmplitudeSweepTable.OnComponentsListChanged += new AmplitudeSweepUserControl.OnComponentsListChangedHandler(UserControlAmplitudeSweepTable_AmplitudeSinSweepChanged);
            this.timerGuiUpdater.Start();
        }
        /// <summary>
        /// Any change in one table rebuilds all six lists from all tables.
        /// </summary>
        private void UserControlSineTable_SinesChanged(wavetable sender, List<SineComponent> list)
        {
            CreateWaveformCompsFromUI();
        }
        private void UserControlSquareTable_SquaresChanged(square sender, List<SquareComponent> list)
        {
            CreateWaveformCompsFromUI();
        }
        private void UserControlTriangleTable_TrianglesChanged(triangle sender, List<TriangleComponent> list)
        {
            CreateWaveformCompsFromUI();
        }
        private void UserControlNoiseTable_NoisesChanged(noise sender, List<RandomNoiseComponent> list)
        {
            CreateWaveformCompsFromUI();
        }
        private void UserControlFrequencySweepTable_FrequencySinSweepChanged(FrequencySweepUserControl sender, List<FrequencySineSweepComponent> list)
        {
            CreateWaveformCompsFromUI();
        }
        private void UserControlAmplitudeSweepTable_AmplitudeSinSweepChanged(AmplitudeSweepUserControl sender, List<AmplitudeSineSweepComponent> list)
        {
            CreateWaveformCompsFromUI();
        }
        /// <summary>
        /// Clearing the events on disposal stops further handler calls. The stop flag is set in
        /// both paths, so a running thread or timer ends at its next check.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
                DataGenerated = null;
                Started = null;
                Stopped = null;
            }
            m_bStopTimerOrThread = true;	//stop oscilating
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reading Handle creates the control's window if it does not exist yet, then Win32
        /// reparents it under hwnd.
        /// </summary>
        public void SetParentWindow(IntPtr hwnd)
        {
            SetParent(this.Handle, hwnd);
            return;
        }

        /// <summary>
        /// Returns IntPtr.Zero when the control has no WinForms parent.
        /// </summary>
        public IntPtr GetParentWindow()
        {
            if (this.Parent == null)
                return IntPtr.Zero;
            else
                return this.Parent.Handle;
        }

        /// <summary>
        /// The six tables are single control instances shared between their own pages and the All
        /// page. A control can have only one parent, so selecting a page moves the matching table,
        /// or all of them, onto it.
        /// </summary>
        private void tabControlWaveForm_SelectedIndexChanged(object sender, EventArgs e)
        {

            if (this.tabControlWaveForm.SelectedTab == this.tabPageSine)
            {
                this.userControlSineTable.Parent = this.tabPageSine;
                this.userControlSineTable.Dock = DockStyle.Fill;
            }
            else if (this.tabControlWaveForm.SelectedTab == this.tabPageSquare)
            {
                this.userControlSquareTable.Parent = this.tabPageSquare;
                this.userControlSquareTable.Dock = DockStyle.Fill;
            }
            else if (this.tabControlWaveForm.SelectedTab == this.tabPageTriangle)
            {
                this.userControlTriangleTable.Parent = this.tabPageTriangle;
                this.userControlTriangleTable.Dock = DockStyle.Fill;
            }
            else if (this.tabControlWaveForm.SelectedTab == this.tabPageNoise)
            {
                this.userControlNoiseTable.Parent = this.tabPageNoise;
                this.userControlNoiseTable.Dock = DockStyle.Fill;
            }
            else if (this.tabControlWaveForm.SelectedTab == this.tabPageSineFreqSweeps)
            {
                this.userControlFrequencySweepTable.Parent = this.tabPageSineFreqSweeps;
                this.userControlFrequencySweepTable.Dock = DockStyle.Fill;
            }
            else if (this.tabControlWaveForm.SelectedTab == this.tabPageSineAmpSweeps)
            {
                this.userControlAmplitudeSweepTable.Parent = this.tabPageSineAmpSweeps;
                this.userControlAmplitudeSweepTable.Dock = DockStyle.Fill;
            }
            else
            {
                // On the All page docking is switched off and RepositionTabPageAll stacks the six
                // tables manually.
                this.userControlSineTable.Parent = this.tabPageAll;
                this.userControlSineTable.Dock = DockStyle.None;
                this.userControlSquareTable.Parent = this.tabPageAll;
                this.userControlSquareTable.Dock = DockStyle.None;
                this.userControlTriangleTable.Parent = this.tabPageAll;
                this.userControlTriangleTable.Dock = DockStyle.None;
                this.userControlNoiseTable.Parent = this.tabPageAll;
                this.userControlNoiseTable.Dock = DockStyle.None;
                this.userControlFrequencySweepTable.Parent = this.tabPageAll;
                this.userControlFrequencySweepTable.Dock = DockStyle.None;
                this.userControlAmplitudeSweepTable.Parent = this.tabPageAll;
                this.userControlAmplitudeSweepTable.Dock = DockStyle.None;
                this.RepositionTabPageAll();
            }
        }

        /// <summary>
        /// Wired to the tab control's SizeChanged in InitializeComponent; it re-lays out the All
        /// page whenever it is the selected page.
        /// </summary>
        private void SignalGenerator_SizeChanged(object sender, EventArgs e)
        {
            this.RepositionTabPageAll();
        }

        /// <summary>
        /// Lists are rebuilt from the tables first, so the latest edits are what gets generated.
        /// </summary>
        private void toolStripButtonStart_Click(object sender, EventArgs e)
        {
            CreateWaveformCompsFromUI();
            this.Start();
        }

        private void toolStripButtonStop_Click(object sender, EventArgs e)
        {
            // Goes through StopGenerator, so slaves are stopped too, not only this generator's
            // loop.
            this.StopGenerator();
        }

        private void toolStripComboBoxSampFreq_Validated(object sender, EventArgs e)
        {
            SetSamplingFrequency();
        }

        private void toolStripComboBoxSampFreq_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter commits the typed rate; losing focus, validation and selection commit it as
            // well.
            if (e.KeyChar == '\r')
                SetSamplingFrequency();
        }

        private void toolStripComboBoxSampFreq_Leave(object sender, EventArgs e)
        {
            SetSamplingFrequency();
        }

        private void toolStripComboBoxOutputInterval_Validated(object sender, EventArgs e)
        {
            this.SetOutputInterval();
        }

        private void toolStripComboBoxOutputInterval_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
                this.SetOutputInterval();
        }

        private void toolStripComboBoxOutputInterval_Leave(object sender, EventArgs e)
        {
            SetOutputInterval();
        }

        /// <summary>
        /// Commas become dots and the text is parsed with the invariant culture, so "0,001" gives
        /// 0.001. Text that cannot be parsed, such as "1,000.5" which becomes "1.000.5", leaves the
        /// factor unchanged.
        /// </summary>
        private void SetFactor()
        {
            string text = this.toolStripComboBoxFactor.Text;
            text = text.Replace(',', '.');
            double factor = 0;
            try
            {
                factor = Double.Parse(text, CultureInfo.InvariantCulture);
            }
            catch
            {
                return;
            }
            Factor = factor;
        }

        private void toolStripComboBoxFactor_Validated(object sender, EventArgs e)
        {
            SetFactor();
        }

        private void toolStripComboBoxFactor_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
                SetFactor();
        }

        private void toolStripComboBoxFactor_Leave(object sender, EventArgs e)
        {
            SetFactor();
        }

        private void toolStripComboBoxFactor_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetFactor();
        }

        private void toolStripComboBoxSampFreq_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetSamplingFrequency();
        }

        private void toolStripComboBoxOutputInterval_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SetOutputInterval();
        }

        private static int GetCPUCount()
        {

            // The affinity mask is cast to long; on a mask with the top bit set the value is
            // negative and the loop below counts nothing.
            long Field = (long)Process.GetCurrentProcess().ProcessorAffinity;
            int Count = 0;
            // Counts set bits by testing the lowest bit and halving. Mask 0b1011 (11) gives 1 + 1
            // + 0 + 1 = 3.
            while (Field > 0)
            {
                if ((Field & 1) != 0)
                    Count = Count + 1;
                Field = Field / 2;
            }
            return Count;
        }

        /// <summary>
        /// Text that cannot be parsed is ignored; valid numbers are clamped to 0..5000 by
        /// OutputInterval.
        /// </summary>
        private void SetOutputInterval()
        {
            string text = this.toolStripComboBoxOutputInterval.Text;
            int outputInterval = 0;
            try
            {
                outputInterval = Int32.Parse(text, CultureInfo.InvariantCulture);
            }
            catch
            {
                return;
            }
            OutputInterval = outputInterval;
        }

        /// <summary>
        /// Text that cannot be parsed is ignored, and SamplingFrequency drops values of 0 or less.
        /// </summary>
        private void SetSamplingFrequency()
        {
            string text = this.toolStripComboBoxSampFreq.Text;
            int sampFreq = 0;
            try
            {
                sampFreq = Int32.Parse(text, CultureInfo.InvariantCulture);
            }
            catch
            {
                return;
            }
            SamplingFrequency = (sampFreq);
        }

        /// <summary>
        /// Only acts while the All page is shown. The five lower tables each get a sixth of the
        /// page height and the sine table gets the remainder: at height 211 each gets 35 and the
        /// sine table 36, together exactly 211.
        /// </summary>
        private void RepositionTabPageAll()
        {
            if (this.tabControlWaveForm.SelectedTab != this.tabPageAll)
                return;

            int iTop = 0;
            int iHeight = this.tabPageAll.ClientSize.Height / 6;
            int iWidth = this.tabPageAll.ClientSize.Width;

            this.userControlSineTable.Location = new System.Drawing.Point(0, iTop);
            this.userControlSineTable.Size = new System.Drawing.Size(iWidth, this.tabPageAll.ClientSize.Height - (5 * iHeight));
            iTop += this.tabPageAll.ClientSize.Height - (5 * iHeight);

            this.userControlSquareTable.Location = new System.Drawing.Point(0, iTop);
            this.userControlSquareTable.Size = new System.Drawing.Size(iWidth, iHeight);
            iTop += iHeight;

            this.userControlTriangleTable.Location = new System.Drawing.Point(0, iTop);
            this.userControlTriangleTable.Size = new System.Drawing.Size(iWidth, iHeight);
            iTop += iHeight;

            this.userControlNoiseTable.Location = new System.Drawing.Point(0, iTop);
            this.userControlNoiseTable.Size = new System.Drawing.Size(iWidth, iHeight);
            iTop += iHeight;

            this.userControlFrequencySweepTable.Location = new System.Drawing.Point(0, iTop);
            this.userControlFrequencySweepTable.Size = new System.Drawing.Size(iWidth, iHeight);

            iTop += iHeight;

            this.userControlAmplitudeSweepTable.Location = new System.Drawing.Point(0, iTop);
            this.userControlAmplitudeSweepTable.Size = new System.Drawing.Size(iWidth, iHeight);

            iTop += iHeight;
        }

        #region Properties to Control UI
        /// <summary>
        /// These setters only change toolbar item state; the MasterGenerator setter uses the Start
        /// and Stop variants to hand control to a master.
        /// </summary>
        private void SetTimeStartEnabled(bool fEnabled)
        {
            this.toolStripButtonStart.Enabled = fEnabled;
        }

        private void SetTimeStartText(string text)
        {
            this.toolStripButtonStart.Text = text;
        }

        private void SetTimeStopEnabled(bool fEnabled)
        {
            this.toolStripButtonStop.Enabled = fEnabled;
        }

        private void SetTimeStopText(string text)
        {
            this.toolStripButtonStop.Text = text;
        }

        private void SetSampFreqEnabled(bool fEnabled)
        {
            this.toolStripComboBoxSampFreq.Enabled = fEnabled;
        }

        private void SetOutputIntervalEnabled(bool fEnabled)
        {
            this.toolStripComboBoxOutputInterval.Enabled = fEnabled;
        }

        private void SetOutputIntervalText(string text)
        {
            this.toolStripComboBoxOutputInterval.Text = text;
        }

        #endregion


        #region Update waveform components list and UI user controls

        /// <summary>
        /// Updates all user controls tables (tab pages) based on Signal Generator's wave form components.
        /// Wave form components are hold within lists (see for example m_listWaveFormSineComponents).
        /// Thread-safe.
        /// </summary>
        public void UpdateUIFromWaveFormComponents()
        {
            // The lists are read under the component lock, and the flag keeps row validation from
            // writing half-filled tables back into the lists during the push.
            lock (this.m_listComponentsLock)
            {
                this.m_bUpdatingUIFromWaveFormComponents = true;
                this.userControlSineTable.SetComponents(this.m_listWaveFormSineComponents);
                this.userControlSquareTable.SetListValues(this.m_listWaveFormSquareComponents);
                this.userControlTriangleTable.SetTriangleComponents(this.m_listWaveFormTriangleComponents);
                this.userControlNoiseTable.SetComponents(this.m_listWaveFormRandomNoiseComponents);
                this.userControlFrequencySweepTable.SetSineSweepComponents(this.m_listFrequencySweepSineComponents);
                this.userControlAmplitudeSweepTable.SetComponents(this.m_listAmplitudeSweepSineComponents);
                this.m_bUpdatingUIFromWaveFormComponents = false;
            }
        }

        /// <summary>
        /// Runs every 1000 ms. A change in any list's count, or any item reporting HasChanged,
        /// pushes all lists into the tables. The loops do not stop at the first change, so every
        /// item's HasChanged is called on each tick.
        /// </summary>
        private void timerGuiUpdater_Tick(object sender, EventArgs e)
        {
            int count;
            bool fHasChanged = false;

            // fequency sine
            {
                var list = this.m_listFrequencySweepSineComponents;
                count = list.Count;
                if (count != this.m_iFrequencySineSweepCount)
                {
                    this.m_iFrequencySineSweepCount = count;
                    fHasChanged = true;
                }

                for (int i = 0; i < count; i++)
                {
                    if (list[i].HasChanged() == true)
                    {
                        fHasChanged = true;
                    }
                }
            }

            // amplitude
            {
                var list = this.m_listAmplitudeSweepSineComponents;
                count = list.Count;
                if (count != this.m_iAmplitudeSineSweepCount)
                {
                    this.m_iAmplitudeSineSweepCount = count;
                    fHasChanged = true;
                }

                for (int i = 0; i < count; i++)
                {
                    if (list[i].HasChanged() == true)
                    {
                        fHasChanged = true;
                    }
                }
            }

            // noise
            {
                var list = this.m_listWaveFormRandomNoiseComponents;
                count = list.Count;
                if (count != this.m_iNoiseCount)
                {
                    this.m_iNoiseCount = count;
                    fHasChanged = true;
                }

                for (int i = 0; i < count; i++)
                {
                    if (list[i].HasChanged() == true)
                    {
                        fHasChanged = true;
                    }
                }
            }

            // sine
            {
                var list = this.m_listWaveFormSineComponents;
                count = list.Count;
                if (count != this.m_iSineCount)
                {
                    this.m_iSineCount = count;
                    fHasChanged = true;
                }

                for (int i = 0; i < count; i++)
                {
                    if (list[i].HasChanged() == true)
                    {
                        fHasChanged = true;
                    }
                }
            }

            // square
            {
                var list = this.m_listWaveFormSquareComponents;
                count = list.Count;
                if (count != this.m_iSquareCount)
                {
                    this.m_iSquareCount = count;
                    fHasChanged = true;
                }

                for (int i = 0; i < count; i++)
                {
                    if (list[i].HasChanged() == true)
                    {
                        fHasChanged = true;
                    }
                }
            }

            // triangle
            {
                var list = this.m_listWaveFormTriangleComponents;
                count = list.Count;
                if (count != this.m_iTriangleCount)
                {
                    this.m_iTriangleCount = count;
                    fHasChanged = true;
                }
                for (int i = 0; i < count; i++)
                {
                    if (list[i].HasChanged() == true)
                    {
                        fHasChanged = true;
                    }
                }
            }

            // has changed
            if (fHasChanged == true)
                this.UpdateUIFromWaveFormComponents();
        }

        /// <summary>
        /// Row validation rebuilds the lists from the tables, except during an update from the
        /// lists themselves.
        /// </summary>
        private void OnRowValidated(object sender, EventArgs e)
        {
            if (!m_bUpdatingUIFromWaveFormComponents)
            {
                CreateWaveformCompsFromUI();
            }
        }

        /// <summary>
        /// Calls all user controls tables (tab pages) to update the wave form components.
        /// Wave form components are hold within lists (see for example m_listWaveFormSineComponents).
        /// Thread-safe.
        /// </summary>
        public void CreateWaveformCompsFromUI()
        {
            // Each list is cleared and refilled with new components built from the table entries.
            // The list objects themselves are kept, so references obtained through the WaveForm
            // properties see the new contents. The lock makes a running GenerateDataBase finish
            // before this starts.
            lock (this.m_listComponentsLock)
            {
                // sine
                {
                    var list = this.m_listWaveFormSineComponents;
                    list.Clear();
                    foreach (SineComponent v in this.userControlSineTable.SineComponents)
                    {
                        list.Add(new SineComponent(v));
                    }
                }

                // sqaure
                {
                    var list = this.m_listWaveFormSquareComponents;
                    list.Clear();
                    foreach (SquareComponent v in this.userControlSquareTable.m_values)
                    {
                        list.Add(new SquareComponent(v));
                    }
                }

                // triangle
                {
                    var list = this.m_listWaveFormTriangleComponents;
                    list.Clear();
                    foreach (TriangleComponent v in this.userControlTriangleTable.TriangleComponents)
                    {
                        list.Add(new TriangleComponent(v));
                    }
                }

                // noise
                {
                    var list = this.m_listWaveFormRandomNoiseComponents;
                    list.Clear();
                    foreach (RandomNoiseComponent v in this.userControlNoiseTable.NoiseComponents)
                    {
                        list.Add(new RandomNoiseComponent(v));
                    }
                }


                // frequency sine
                {
                    var list = this.m_listFrequencySweepSineComponents;
                    list.Clear();
                    foreach (FrequencySineSweepComponent v in this.userControlFrequencySweepTable.SineSweepList)
                    {
                        list.Add(new FrequencySineSweepComponent(v));
                    }

                }

                // amplitude sine
                {
                    var list = this.m_listAmplitudeSweepSineComponents;
                    list.Clear();
                    foreach (AmplitudeSineSweepComponent v in this.userControlAmplitudeSweepTable.Components)
                    {
                        list.Add(new AmplitudeSineSweepComponent(v));
                    }
                }
            }
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Builds the toolbar, the seven tab pages and the six component tables. Texts and names
        /// come from StringTable. The three combo boxes route selection, Enter, leave and
        /// validation to SetSamplingFrequency, SetOutputInterval and SetFactor, and timerGuiUpdater
        /// gets its 1000 ms interval here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonStart = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonStop = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBoxSampFreq = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBoxOutputInterval = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelFactor = new System.Windows.Forms.ToolStripLabel();
            this.toolStripComboBoxFactor = new System.Windows.Forms.ToolStripComboBox();
            this.tableLayoutPanelComponents = new System.Windows.Forms.TableLayoutPanel();
            this.tabControlWaveForm = new System.Windows.Forms.TabControl();
            this.tabPageSine = new System.Windows.Forms.TabPage();
            this.userControlSineTable = new wavetable();
            this.tabPageSquare = new System.Windows.Forms.TabPage();
            this.userControlSquareTable = new square();
            this.tabPageTriangle = new System.Windows.Forms.TabPage();
            this.userControlTriangleTable = new triangle();
            this.tabPageNoise = new System.Windows.Forms.TabPage();
            this.userControlNoiseTable = new noise();
            this.tabPageSineFreqSweeps = new System.Windows.Forms.TabPage();
            this.userControlFrequencySweepTable = new FrequencySweepUserControl();
            this.tabPageSineAmpSweeps = new System.Windows.Forms.TabPage();
            this.userControlAmplitudeSweepTable = new AmplitudeSweepUserControl();
            this.tabPageAll = new System.Windows.Forms.TabPage();
            this.timerGuiUpdater = new System.Windows.Forms.Timer(this.components);
            this.toolStrip1.SuspendLayout();
            this.tabControlWaveForm.SuspendLayout();
            this.tabPageSine.SuspendLayout();
            this.tabPageSquare.SuspendLayout();
            this.tabPageTriangle.SuspendLayout();
            this.tabPageNoise.SuspendLayout();
            this.tabPageSineFreqSweeps.SuspendLayout();
            this.tabPageSineAmpSweeps.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonStart,
            this.toolStripButtonStop,
            this.toolStripSeparator1,
            this.toolStripLabel1,
            this.toolStripComboBoxSampFreq,
            this.toolStripSeparator2,
            this.toolStripLabel2,
            this.toolStripComboBoxOutputInterval,
            this.toolStripSeparator3,
            this.toolStripLabelFactor,
            this.toolStripComboBoxFactor});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = StringTable.Get(25918);
            this.toolStrip1.Size = new System.Drawing.Size(1112, 33);
            this.toolStrip1.TabIndex = 22;
            this.toolStrip1.Text = StringTable.Get(25918);
            // 
            // toolStripButtonStart
            // 
            this.toolStripButtonStart.AutoSize = false;
            this.toolStripButtonStart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonStart.Font = new System.Drawing.Font(StringTable.Get(25885), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripButtonStart.ForeColor = System.Drawing.Color.Green;
            this.toolStripButtonStart.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonStart.Name = StringTable.Get(25858);
            this.toolStripButtonStart.Size = new System.Drawing.Size(100, 22);
            this.toolStripButtonStart.Text = StringTable.Get(25836);
            this.toolStripButtonStart.Click += new System.EventHandler(this.toolStripButtonStart_Click);
            // 
            // toolStripButtonStop
            // 
            this.toolStripButtonStop.AutoSize = false;
            this.toolStripButtonStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButtonStop.Font = new System.Drawing.Font(StringTable.Get(25885), 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripButtonStop.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.toolStripButtonStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonStop.Name = StringTable.Get(25834);
            this.toolStripButtonStop.Size = new System.Drawing.Size(100, 22);
            this.toolStripButtonStop.Text = StringTable.Get(25798);
            this.toolStripButtonStop.Click += new System.EventHandler(this.toolStripButtonStop_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = StringTable.Get(25805);
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 33);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = StringTable.Get(25785);
            this.toolStripLabel1.Size = new System.Drawing.Size(226, 30);
            this.toolStripLabel1.Text = StringTable.Get(25769);
            // 
            // toolStripComboBoxSampFreq
            // 
            this.toolStripComboBoxSampFreq.AutoSize = false;
            this.toolStripComboBoxSampFreq.Items.AddRange(new object[] {
            StringTable.Get(25729),
            StringTable.Get(25731),
            StringTable.Get(25740),
            StringTable.Get(25736),
            StringTable.Get(25716),
            StringTable.Get(25715),
            StringTable.Get(25721),
            StringTable.Get(25702),
            StringTable.Get(25710)});
            this.toolStripComboBoxSampFreq.Name = StringTable.Get(25681);
            this.toolStripComboBoxSampFreq.Size = new System.Drawing.Size(132, 33);
            this.toolStripComboBoxSampFreq.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxSampFreq_SelectedIndexChanged);
            this.toolStripComboBoxSampFreq.Leave += new System.EventHandler(this.toolStripComboBoxSampFreq_Leave);
            this.toolStripComboBoxSampFreq.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.toolStripComboBoxSampFreq_KeyPress);
            this.toolStripComboBoxSampFreq.Validated += new System.EventHandler(this.toolStripComboBoxSampFreq_Validated);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = StringTable.Get(25675);
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 33);
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = StringTable.Get(25639);
            this.toolStripLabel2.Size = new System.Drawing.Size(187, 30);
            this.toolStripLabel2.Text = StringTable.Get(25623);
            // 
            // toolStripComboBoxOutputInterval
            // 
            this.toolStripComboBoxOutputInterval.AutoSize = false;
            this.toolStripComboBoxOutputInterval.Items.AddRange(new object[] {
            StringTable.Get(25729),
            StringTable.Get(25602),
            StringTable.Get(25612),
            StringTable.Get(25731),
            StringTable.Get(25614),
            StringTable.Get(25611),
            StringTable.Get(25740),
            StringTable.Get(25588),
            StringTable.Get(25736),
            StringTable.Get(25716)});
            this.toolStripComboBoxOutputInterval.Name = StringTable.Get(25584);
            this.toolStripComboBoxOutputInterval.Size = new System.Drawing.Size(65, 33);
            this.toolStripComboBoxOutputInterval.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxOutputInterval_SelectedIndexChanged);
            this.toolStripComboBoxOutputInterval.Leave += new System.EventHandler(this.toolStripComboBoxOutputInterval_Leave);
            this.toolStripComboBoxOutputInterval.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.toolStripComboBoxOutputInterval_KeyPress);
            this.toolStripComboBoxOutputInterval.Validated += new System.EventHandler(this.toolStripComboBoxOutputInterval_Validated);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = StringTable.Get(25552);
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 33);
            // 
            // toolStripLabelFactor
            // 
            this.toolStripLabelFactor.Name = StringTable.Get(25548);
            this.toolStripLabelFactor.Size = new System.Drawing.Size(67, 30);
            this.toolStripLabelFactor.Text = StringTable.Get(25531);
            // 
            // toolStripComboBoxFactor
            // 
            this.toolStripComboBoxFactor.AutoSize = false;
            this.toolStripComboBoxFactor.Items.AddRange(new object[] {
            StringTable.Get(25504),
            StringTable.Get(25519),
            StringTable.Get(25514),
            StringTable.Get(25729),
            StringTable.Get(25489),
            StringTable.Get(25335),
            StringTable.Get(25282)});
            this.toolStripComboBoxFactor.Name = StringTable.Get(25210);
            this.toolStripComboBoxFactor.Size = new System.Drawing.Size(50, 23);
            this.toolStripComboBoxFactor.Text = StringTable.Get(25729);
            this.toolStripComboBoxFactor.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxFactor_SelectedIndexChanged);
            this.toolStripComboBoxFactor.Leave += new System.EventHandler(this.toolStripComboBoxFactor_Leave);
            this.toolStripComboBoxFactor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.toolStripComboBoxFactor_KeyPress);
            this.toolStripComboBoxFactor.Validated += new System.EventHandler(this.toolStripComboBoxFactor_Validated);
            // 
            // tableLayoutPanelComponents
            // 
            this.tableLayoutPanelComponents.AutoSize = true;
            this.tableLayoutPanelComponents.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelComponents.ColumnCount = 1;
            this.tableLayoutPanelComponents.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelComponents.Location = new System.Drawing.Point(4, 256);
            this.tableLayoutPanelComponents.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tableLayoutPanelComponents.Name = StringTable.Get(25170);
            this.tableLayoutPanelComponents.RowCount = 4;
            this.tableLayoutPanelComponents.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanelComponents.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanelComponents.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanelComponents.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanelComponents.Size = new System.Drawing.Size(0, 0);
            this.tableLayoutPanelComponents.TabIndex = 27;
            // 
            // tabControlWaveForm
            // 
            this.tabControlWaveForm.Controls.Add(this.tabPageSine);
            this.tabControlWaveForm.Controls.Add(this.tabPageSquare);
            this.tabControlWaveForm.Controls.Add(this.tabPageTriangle);
            this.tabControlWaveForm.Controls.Add(this.tabPageNoise);
            this.tabControlWaveForm.Controls.Add(this.tabPageSineFreqSweeps);
            this.tabControlWaveForm.Controls.Add(this.tabPageSineAmpSweeps);
            this.tabControlWaveForm.Controls.Add(this.tabPageAll);
            this.tabControlWaveForm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlWaveForm.Location = new System.Drawing.Point(0, 33);
            this.tabControlWaveForm.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabControlWaveForm.Name = StringTable.Get(25134);
            this.tabControlWaveForm.SelectedIndex = 0;
            this.tabControlWaveForm.Size = new System.Drawing.Size(1112, 238);
            this.tabControlWaveForm.TabIndex = 29;
            this.tabControlWaveForm.SelectedIndexChanged += new System.EventHandler(this.tabControlWaveForm_SelectedIndexChanged);
            this.tabControlWaveForm.SizeChanged += new System.EventHandler(this.SignalGenerator_SizeChanged);
            // 
            // tabPageSine
            // 
            this.tabPageSine.Controls.Add(this.userControlSineTable);
            this.tabPageSine.Location = new System.Drawing.Point(4, 25);
            this.tabPageSine.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageSine.Name = StringTable.Get(25092);
            this.tabPageSine.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageSine.Size = new System.Drawing.Size(1104, 209);
            this.tabPageSine.TabIndex = 1;
            this.tabPageSine.Text = StringTable.Get(25052);
            this.tabPageSine.UseVisualStyleBackColor = true;
            // 
            // userControlSineTable
            // 
            this.userControlSineTable.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.userControlSineTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userControlSineTable.Location = new System.Drawing.Point(4, 4);
            this.userControlSineTable.Margin = new System.Windows.Forms.Padding(0);
            this.userControlSineTable.Name = StringTable.Get(24953);
            this.userControlSineTable.Size = new System.Drawing.Size(1096, 201);
            this.userControlSineTable.TabIndex = 0;
            // 
            // tabPageSquare
            // 
            this.tabPageSquare.Controls.Add(this.userControlSquareTable);
            this.tabPageSquare.Location = new System.Drawing.Point(4, 25);
            this.tabPageSquare.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageSquare.Name = StringTable.Get(24916);
            this.tabPageSquare.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageSquare.Size = new System.Drawing.Size(1104, 211);
            this.tabPageSquare.TabIndex = 1;
            this.tabPageSquare.Text = StringTable.Get(30674);
            this.tabPageSquare.UseVisualStyleBackColor = true;
            // 
            // userControlSquareTable
            // 
            this.userControlSquareTable.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.userControlSquareTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userControlSquareTable.Location = new System.Drawing.Point(4, 4);
            this.userControlSquareTable.Margin = new System.Windows.Forms.Padding(0);
            this.userControlSquareTable.Name = StringTable.Get(30683);
            this.userControlSquareTable.Size = new System.Drawing.Size(1096, 203);
            this.userControlSquareTable.TabIndex = 2;
            // 
            // tabPageTriangle
            // 
            this.tabPageTriangle.Controls.Add(this.userControlTriangleTable);
            this.tabPageTriangle.Location = new System.Drawing.Point(4, 25);
            this.tabPageTriangle.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageTriangle.Name = StringTable.Get(30640);
            this.tabPageTriangle.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageTriangle.Size = new System.Drawing.Size(1104, 211);
            this.tabPageTriangle.TabIndex = 3;
            this.tabPageTriangle.Text = StringTable.Get(30624);
            this.tabPageTriangle.UseVisualStyleBackColor = true;
            // 
            // userControlTriangleTable
            // 
            this.userControlTriangleTable.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.userControlTriangleTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userControlTriangleTable.Location = new System.Drawing.Point(4, 4);
            this.userControlTriangleTable.Margin = new System.Windows.Forms.Padding(0);
            this.userControlTriangleTable.Name = StringTable.Get(30635);
            this.userControlTriangleTable.Size = new System.Drawing.Size(1096, 203);
            this.userControlTriangleTable.TabIndex = 0;
            // 
            // tabPageNoise
            // 
            this.tabPageNoise.Controls.Add(this.userControlNoiseTable);
            this.tabPageNoise.Location = new System.Drawing.Point(4, 25);
            this.tabPageNoise.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageNoise.Name = StringTable.Get(30594);
            this.tabPageNoise.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageNoise.Size = new System.Drawing.Size(1104, 211);
            this.tabPageNoise.TabIndex = 4;
            this.tabPageNoise.Text = StringTable.Get(29922);
            this.tabPageNoise.UseVisualStyleBackColor = true;
            // 
            // userControlNoiseTable
            // 
            this.userControlNoiseTable.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.userControlNoiseTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userControlNoiseTable.Location = new System.Drawing.Point(4, 4);
            this.userControlNoiseTable.Margin = new System.Windows.Forms.Padding(0);
            this.userControlNoiseTable.Name = StringTable.Get(29928);
            this.userControlNoiseTable.Size = new System.Drawing.Size(1096, 203);
            this.userControlNoiseTable.TabIndex = 0;
            // 
            // tabPageSineFreqSweeps
            // 
            this.tabPageSineFreqSweeps.Controls.Add(this.userControlFrequencySweepTable);
            this.tabPageSineFreqSweeps.Location = new System.Drawing.Point(4, 25);
            this.tabPageSineFreqSweeps.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageSineFreqSweeps.Name = StringTable.Get(29894);
            this.tabPageSineFreqSweeps.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageSineFreqSweeps.Size = new System.Drawing.Size(1104, 211);
            this.tabPageSineFreqSweeps.TabIndex = 5;
            this.tabPageSineFreqSweeps.Text = StringTable.Get(29884);
            this.tabPageSineFreqSweeps.UseVisualStyleBackColor = true;
            // 
            // userControlFrequencySweepTable
            // 
            this.userControlFrequencySweepTable.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.userControlFrequencySweepTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userControlFrequencySweepTable.Location = new System.Drawing.Point(4, 4);
            this.userControlFrequencySweepTable.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.userControlFrequencySweepTable.Name = StringTable.Get(29856);
            this.userControlFrequencySweepTable.Size = new System.Drawing.Size(1096, 203);
            this.userControlFrequencySweepTable.TabIndex = 0;
            // 
            // tabPageSineAmpSweeps
            // 
            this.tabPageSineAmpSweeps.Controls.Add(this.userControlAmplitudeSweepTable);
            this.tabPageSineAmpSweeps.Location = new System.Drawing.Point(4, 25);
            this.tabPageSineAmpSweeps.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageSineAmpSweeps.Name = StringTable.Get(29825);
            this.tabPageSineAmpSweeps.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageSineAmpSweeps.Size = new System.Drawing.Size(1104, 211);
            this.tabPageSineAmpSweeps.TabIndex = 6;
            this.tabPageSineAmpSweeps.Text = StringTable.Get(29820);
            this.tabPageSineAmpSweeps.UseVisualStyleBackColor = true;
            // 
            // userControlAmplitudeSweepTable
            // 
            this.userControlAmplitudeSweepTable.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.userControlAmplitudeSweepTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userControlAmplitudeSweepTable.Location = new System.Drawing.Point(4, 4);
            this.userControlAmplitudeSweepTable.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.userControlAmplitudeSweepTable.Name = StringTable.Get(29804);
            this.userControlAmplitudeSweepTable.Size = new System.Drawing.Size(1096, 203);
            this.userControlAmplitudeSweepTable.TabIndex = 0;
            // 
            // tabPageAll
            // 
            this.tabPageAll.Location = new System.Drawing.Point(4, 25);
            this.tabPageAll.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageAll.Name = StringTable.Get(29773);
            this.tabPageAll.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageAll.Size = new System.Drawing.Size(1104, 211);
            this.tabPageAll.TabIndex = 0;
            this.tabPageAll.Text = StringTable.Get(29750);
            this.tabPageAll.UseVisualStyleBackColor = true;
            // 
            // timerGuiUpdater
            // 
            this.timerGuiUpdater.Interval = 1000;
            this.timerGuiUpdater.Tick += new System.EventHandler(this.timerGuiUpdater_Tick);
            // 
            // SignalGenerator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControlWaveForm);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.tableLayoutPanelComponents);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = StringTable.Get(29746);
            this.Size = new System.Drawing.Size(1112, 271);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabControlWaveForm.ResumeLayout(false);
            this.tabPageSine.ResumeLayout(false);
            this.tabPageSquare.ResumeLayout(false);
            this.tabPageTriangle.ResumeLayout(false);
            this.tabPageNoise.ResumeLayout(false);
            this.tabPageSineFreqSweeps.ResumeLayout(false);
            this.tabPageSineAmpSweeps.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        #endregion
    }
}

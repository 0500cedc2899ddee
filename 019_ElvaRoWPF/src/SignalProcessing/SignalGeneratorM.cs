/*
 * Produces multi-channel sampled waveforms by summing the enabled sine, square, triangle,
 * random-noise, frequency-sweep and amplitude-sweep components and scaling the sum by a factor.
 * Generation runs either on a background thread (ThreadLoop) or on a WPF DispatcherTimer
 * (timer_TickFirst, then timer_Tick). Both paths wake repeatedly, work out from the start time and
 * sampling frequency how many samples the wall clock now calls for, and compute them for this
 * generator and every slave in parallel through CalculateOutputSamples. They then publish the
 * result through DataGenerated as one array per channel. StartMe begins generation, and
 * RequestStop ends it through a volatile flag that the loop or tick checks before raising Stopped.
 * GenerateBlock computes samples on demand without any timing, while CheckLicense caches its
 * result and validates again once a static key changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using ElvaRo.Licensing;

using System.Windows;
using System.Windows.Threading;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// 32bit floating point signal generator.
    /// </summary>
    internal sealed class SignalGeneratorM : IWeakEventListener
    {
        internal const int FeatureNumberSignalTools = 14;

        /// <summary>
        /// Defaults for the user-settable fields below; the sampling frequency is in Hz and the
        /// output interval in milliseconds, since StartTimer and ThreadLoop convert it with
        /// TimeSpan.FromMilliseconds.
        /// </summary>
        internal const double DefaultFactor = 1;
        internal const int DefaultOutputInterval = 1;
        internal const bool DefaultThreadInvoking = false;
        internal const ThreadType DefaultThreadType = ThreadType.Thread;
        internal const int DefaultSamplingFrequency = 10000;
        internal const bool DefaultIsGeneratorEnabled = false;

        /// <summary>
        /// Deployment key for deployable applications. 
        /// </summary>
        internal static string DeploymentKey = String.Empty;
        
        /// <summary>
        /// Sets the deployment key. 
        /// </summary>
        /// <param name="deploymentKey">deployment key</param>
        public static void SetDeploymentKey(string deploymentKey)
        {
            // The lock serialises concurrent callers, so the key and its change flag are written
            // together.
            lock (SetDeploymentKeyLock) {
                // A null or empty key skips validation and is stored as given; any other key must
                // pass LicenseChecker.IsDeployable, or the call throws before the stored key
                // changes.
                if (!String.IsNullOrEmpty(deploymentKey))
                    if (!LicenseChecker.IsDeployable(deploymentKey))
                        throw new System.ArgumentException("Only valid deployment license keys are accepted.");
                DeploymentKey = deploymentKey;
                // Makes the next CheckLicense call skip its cached result; the flag is static and
                // is cleared by whichever instance validates first.
                HasDeploymentKeyChanged = true;
            }
        }

        internal static bool HasDeploymentKeyChanged = false;
        private static readonly object SetDeploymentKeyLock = new object();
        private const string LicKeyFromReg = "(From local registry)";

        /// <summary>
        /// ID String for checking whether the application is a UWP or WinUI application.
        /// </summary>
        private static string UwpDeveloperKey = String.Empty;

        /// <summary>
        /// Sets the UWP developer key. 
        /// </summary>
        /// <param name="uwpDeveloperKey">UWP developer key</param>
        public static void SetUwpDeveloperKey(string uwpDeveloperKey)
        {
            lock (UwpDeveloperKeyLock) {
                // Only a different value raises the change flag, so setting the same key again
                // keeps the cached license result.
                if (uwpDeveloperKey != UwpDeveloperKey) {
                    UwpDeveloperKey = uwpDeveloperKey;
                    HasUwpDeveloperKeyChanged = true;
                }
            }
        }
        private static bool HasUwpDeveloperKeyChanged = false;
        private static object UwpDeveloperKeyLock = new object();

        /// <summary>
        /// Raised whenever data has been generated.
        /// </summary>
        [field: NonSerialized]
        public event DataGeneratedEventHandler DataGenerated = null;
 
        /// <summary>
        /// Raised before any data has been generated.
        /// </summary>
        [field: NonSerialized]
        public event StartedEventHandler Started = null;

        /// <summary>
        /// Raised when generating has stopped, either by calling Stop() method, or by an exception 
        /// that occured while generating the next sample.
        /// </summary>
        [field: NonSerialized]
        public event StoppedEventHandler Stopped = null;

        /// <summary>
        /// Count of processor cores in the machine. This is limited by process's processor affinity.
        /// </summary>
        private int m_iCoreCount = Environment.ProcessorCount;

        #region Slave generators
        /// <summary>
        /// Generators whose samples are computed together with this one; in each output frame this
        /// generator is channel 0 and the slaves follow in list order.
        /// </summary>
        internal List<SignalGeneratorM> m_listSlaves = new List<SignalGeneratorM>();
        #endregion

        #region Generator using DispatcherTimer: accessed by Timer thread
        /// <summary>
        /// State of the DispatcherTimer path, set in StartTimer and then updated from timer ticks
        /// on the dispatcher's thread; tick values are DateTime ticks of 100 ns.
        /// </summary>
        long m_i64StartTicksTimerMode;
        long m_i64OutputIntervalTicksTimerMode;
        long m_i64TicksLastOutputtedTimerMode;
        long m_i64TicksNowTimerMode;
        double m_dSampleIntervalTimerMode;
        double m_dTimeTimerMode;
        /// <summary>
        /// Samples already published in timer mode, which is also the index the next frame starts
        /// after.
        /// </summary>
        long m_i64SamplesOutputtedTimerMode = 0;
        #endregion

        #region Waveform components
        /// <summary>
        /// One list per waveform kind, and CalculateOutputSamples sums the enabled entries of all
        /// six. The constructor creates the first four, while the two sweep lists start null and
        /// are null-checked where they are read.
        /// </summary>
        internal List<RandomNoiseComponent> m_listWaveFormRandomNoiseComponents;
        internal List<SquareComponent> m_listWaveFormSquareComponents;
        internal List<SineComponent> m_listWaveFormSineComponents;
        internal List<TriangleComponent> m_listWaveFormTriangleComponents;
        internal List<FrequencySineSweepComponent> m_listFrequencySweepSineComponents;
        internal List<AmplitudeSineSweepComponent> m_listAmplitudeSweepSineComponents;
        #endregion

        #region Fields accessed by multiple threads
        /// <summary>
        /// Cached result of the last validation; while it is true and neither static key has
        /// changed, CheckLicense returns at once.
        /// </summary>
        [NonSerialized]
        internal bool m_bLicenseOk = false;

        /// <summary>
        /// CalculateOutputSamples holds this for a whole frame, so code that edits components under
        /// the same lock cannot interleave with a frame.
        /// </summary>
        [NonSerialized]
        internal object m_lockComps = new object();

        /// <summary>
        /// Last error level from license validation or from a weak event, int.MinValue until either
        /// sets it; CheckLicense hands it out through its out parameter.
        /// </summary>
        private volatile int m_iAlfErrorLevel = int.MinValue;
        private object m_alfErrorLevelLock = new object();
        #endregion

        #region Fields set by the user
        /// <summary>
        /// When set, StartMe starts no thread or timer for this generator, and it raises no
        /// Started, Stopped or DataGenerated events.
        /// </summary>
        internal SignalGenerator m_masterGenerator = null;
        /// <summary>
        /// Holds the running Thread, the DispatcherTimer, or a placeholder object for a generator
        /// with a master; null means idle, and StartMe returns early while it is set, which blocks
        /// a second start.
        /// </summary>
        object m_generatingTimerOrThread = null;
        /// <summary>
        /// Multiplies each sample after all components have been summed.
        /// </summary>
        internal double m_dFactor = DefaultFactor;
        internal string m_strGeneratorName = "";

        internal bool m_bMultiCoreProcessing = true;

        /// <summary>
        /// Time in milliseconds that must pass between published frames; the timer path uses at
        /// least 1 ms as its tick period.
        /// </summary>
        internal uint m_uiOutputInterval = DefaultOutputInterval;
        /// <summary>
        /// Samples per second, with the sample interval as its reciprocal: 10000 Hz gives 0.0001 s.
        /// </summary>
        internal uint m_uiSamplingFrequency = DefaultSamplingFrequency;

        internal bool m_bThreadInvoking = DefaultThreadInvoking;

        /// <summary>
        /// Chooses between ThreadLoop and the DispatcherTimer path in StartMe.
        /// </summary>
        internal ThreadType m_threadType = DefaultThreadType;

        /// <summary>
        /// Starts true, so a generator stays stopped until StartMe clears it; it is volatile
        /// because RequestStop sets it on one thread while the generating thread checks it.
        /// </summary>
        [NonSerialized]
        private volatile bool m_bShouldGeneratorStop = true;
        #endregion

        #region Encrypted feature numbers: accessed only once, so no locking is needed.
        /// <summary>
        /// Passed by reference to LicenseChecker.Validate inside CheckLicense, which can therefore
        /// replace it.
        /// </summary>
        internal byte[] m_featureNumbers = StaticTools.CreateFeatureNumbersArray();
        #endregion

        #region Constructor & Destructor
        /// <summary>
        /// Registers with CustomWeakEventManager so ReceiveWeakEvent can update the error level,
        /// then caps m_iCoreCount at the number of CPUs in the process affinity mask.
        /// </summary>
        public SignalGeneratorM()
        {
            CustomWeakEventManager.AddListener(this);
            // Get the minimum of both system's processor cores and the process's processor affinity.
            int iAffinityCount = GetProcessorCountFromAffinity();
            // A count of 0, as from a mask whose top bit makes the long negative so the counting
            // loop never runs, keeps the plain processor count.
            if (iAffinityCount > 0)
                if (iAffinityCount < m_iCoreCount)
                    m_iCoreCount = iAffinityCount;

            m_listWaveFormRandomNoiseComponents = new List<RandomNoiseComponent>();
            m_listWaveFormSquareComponents = new List<SquareComponent>();
            m_listWaveFormSineComponents = new List<SineComponent>();
            m_listWaveFormTriangleComponents = new List<TriangleComponent>();
        }

        /// <summary>
        /// Undoes the constructor's weak-event registration when the object is finalised.
        /// </summary>
        ~SignalGeneratorM()
        {
            CustomWeakEventManager.RemoveListener(this);
        }
        #endregion

        public override string ToString()
        {
            return "Signal generator";
        }

        internal void AddSlave(SignalGeneratorM slaveGenerator)
        {
            // Duplicates are ignored, so a slave appears once and gets one channel per frame.
            if (!m_listSlaves.Contains(slaveGenerator))
                m_listSlaves.Add(slaveGenerator);
        }

        internal void RemoveSlave(SignalGeneratorM slaveGenerator)
        {
            // Removing a generator that is not in the list has no effect.
            m_listSlaves.Remove(slaveGenerator);
        }

        #region Private methods
        private int GetCoreCount()
        {
            if (m_bMultiCoreProcessing)
                return m_iCoreCount;
            else
                return 1;
        }

        /// <summary>
        /// Counts set bits in the affinity mask by testing the low bit and halving: a mask of 11
        /// (binary 1011) yields bits 1, 1, 0, 1 and a count of 3.
        /// </summary>
        private static int GetProcessorCountFromAffinity()
        {
            long i64ProcAffinity = (long)Process.GetCurrentProcess().ProcessorAffinity;
            int iCount = 0;
            while (0 < i64ProcAffinity)
            {
                if ((i64ProcAffinity & 1) != 0)
                    iCount++;
                i64ProcAffinity /= 2;
            }
            return iCount;
        }

        /// <summary>
        /// Counts enabled components across all six lists and skips null lists; the start methods
        /// use it to refuse to start when nothing would be generated.
        /// </summary>
        private int EnabledWaveFormComponentsCount()
        {
            int i = 0;
            if (m_listWaveFormSineComponents != null)
                foreach (SineComponent comp in m_listWaveFormSineComponents)
                    if (comp.Enabled)
                        i++;
            if (m_listWaveFormSquareComponents != null)
                foreach (SquareComponent comp in m_listWaveFormSquareComponents)
                    if (comp.Enabled)
                        i++;
            if (m_listWaveFormTriangleComponents != null)
                foreach (TriangleComponent comp in m_listWaveFormTriangleComponents)
                    if (comp.Enabled)
                        i++;
            if (m_listWaveFormRandomNoiseComponents != null)
                foreach (RandomNoiseComponent comp in m_listWaveFormRandomNoiseComponents)
                    if (comp.Enabled)
                        i++;
            if (m_listFrequencySweepSineComponents != null)
                foreach (FrequencySineSweepComponent comp in m_listFrequencySweepSineComponents)
                    if (comp.Enabled)
                        i++;
            if (m_listAmplitudeSweepSineComponents != null)
                foreach (AmplitudeSineSweepComponent comp in m_listAmplitudeSweepSineComponents)
                    if (comp.Enabled)
                        i++;
                
            return i;
        }
        #endregion

        #region Internal methods implementing behaviour
        /// <summary>
        /// Starts generation unless it is already running. Slaves first receive this generator's
        /// sampling frequency and output interval, so all channels share one time base, and are
        /// started before this generator starts its own thread or timer.
        /// </summary>
        internal void StartMe()
        {
            // Non-null means a thread, timer or placeholder is already active.
            if (m_generatingTimerOrThread != null)
                return;
            // Cleared before the master check, so a generator with a master is also marked as
            // running.
            m_bShouldGeneratorStop = false;
            if (m_masterGenerator != null)
            {
                // Only a placeholder marker is set; no thread or timer is created for this
                // generator.
                m_generatingTimerOrThread = new object();
                return;
            }

            // Start all slaves.
            foreach (SignalGeneratorM slave in m_listSlaves)
            {
                slave.m_uiSamplingFrequency = this.m_uiSamplingFrequency;
                slave.m_uiOutputInterval = this.m_uiOutputInterval;
                slave.StartMe();
            }

            // Start this generator.
            if (m_threadType == ThreadType.Thread)
                StartThread();
            else
                StartTimer();
        }

        /// <summary>
        /// Returns false and starts nothing when no component is enabled, and
        /// m_generatingTimerOrThread then stays null so StartMe can be called again. The marker is
        /// set before Start, and ThreadLoop clears it on exit.
        /// </summary>
        private bool StartThread()
        {
            if (EnabledWaveFormComponentsCount() < 1)
                return false;
            System.Threading.Thread thr = new System.Threading.Thread(this.ThreadLoop);
            thr.Name = "Signal Generator Thread";
            m_generatingTimerOrThread = thr;
            thr.Start();
            return true;
        }

        /// <summary>
        /// Timer-mode counterpart of StartThread; it resets the timer-mode clock state, so the
        /// sample count starts again from zero at this moment.
        /// </summary>
        private bool StartTimer()
        {
            if (m_generatingTimerOrThread != null)
                return false;
            if (EnabledWaveFormComponentsCount() < 1)
                return false;
            m_i64StartTicksTimerMode = DateTime.Now.Ticks;
            m_i64OutputIntervalTicksTimerMode = TimeSpan.FromMilliseconds(m_uiOutputInterval).Ticks;
            m_i64TicksLastOutputtedTimerMode = m_i64StartTicksTimerMode;
            m_dSampleIntervalTimerMode = 1.0 / m_uiSamplingFrequency;
            m_i64SamplesOutputtedTimerMode = 0;
            m_dTimeTimerMode = m_dSampleIntervalTimerMode;

            // Adjust the WPF's DispatcherTimer accordingly to output interval.
            DispatcherTimer dtGenerator = new DispatcherTimer();

            // An output interval of 0 ms becomes a 1 ms tick period, while the tick threshold
            // above stays 0, so every tick that sees the clock move publishes a frame.
            if (m_uiOutputInterval < 1)
                dtGenerator.Interval = new TimeSpan(0, 0, 0, 0, 1);
            else
                dtGenerator.Interval = new TimeSpan(0, 0, 0, 0, (int)m_uiOutputInterval);

            // The first tick goes to timer_TickFirst, which raises Started and then switches the
            // handler to timer_Tick.
            dtGenerator.Tick += new EventHandler(timer_TickFirst);
            m_generatingTimerOrThread = dtGenerator;
            dtGenerator.Start();

            return true;
        }

        /// <summary>
        /// Asks for a stop without waiting for it. A generator with a master just clears its
        /// marker; others stop their slaves first and then set the flag that ThreadLoop or
        /// timer_Tick checks, and Stopped is raised later from there.
        /// </summary>
        internal void RequestStop()
        {
            if (m_masterGenerator != null)
            {
                m_generatingTimerOrThread = null;
                return;
            }

            // Stop slaves first.
            foreach (SignalGeneratorM gen in m_listSlaves)
                gen.RequestStop();
            // Stop this generator.
            m_bShouldGeneratorStop = true;
        }
 
        /// <summary>
        /// Body of the generator thread. On each pass it reads the clock, and once more than the
        /// output interval has passed since the last frame, it works out how many samples the time
        /// since start calls for, computes them for this generator and all slaves in parallel, and
        /// raises DataGenerated. It then sleeps 1 ms, so frames come about once per output interval
        /// and carry however many samples are due.
        /// </summary>
        private void ThreadLoop()
        {
            // Started reports the sampling frequency, sizeof(float) × 8 = 32 as bits per sample,
            // and the channel count of this generator plus its slaves.
            if (m_masterGenerator == null)
                if (Started != null)
                    Started(new StartedEventArgs(m_uiSamplingFrequency, sizeof(float) * 8, m_listSlaves.Count + 1));

            long
                i64StartTicks = DateTime.Now.Ticks,
                i64OutputInterval = TimeSpan.FromMilliseconds(m_uiOutputInterval).Ticks,
                i64LastOutputted = i64StartTicks,
                i64Now;

            // Read once, so a change to m_uiSamplingFrequency while running does not reach this
            // loop.
            long samplingFrequency = m_uiSamplingFrequency;
            double dSampleInterval = 1.0 / samplingFrequency;
            long i64SamplesOutputtedThreadMode = 0;
            while (!m_bShouldGeneratorStop)
            {
                try
                {
                    i64Now = DateTime.Now.Ticks;

                    // Count the number of samples to output.
                    if (i64Now - i64LastOutputted > i64OutputInterval)
                    {
                        // The count comes from total elapsed time rather than being summed per
                        // frame, so sleep jitter does not build up drift. At 10000 Hz and 12.3 ms
                        // after start, count is 123; with 100 already published, 23 samples are
                        // computed, and the first has time stamp (100 + 1) × 0.0001 = 0.0101 s.
                        long count = (long)(TimeSpan.FromTicks(i64Now - i64StartTicks).TotalSeconds * samplingFrequency);
                        int iOutputSampleCount = (int)(count - i64SamplesOutputtedThreadMode);
                        double firstTimeStampOfTheseSamples = (i64SamplesOutputtedThreadMode + 1) * dSampleInterval;

                        int signalGeneratorCount = 1 + m_listSlaves.Count;
                        double[][] aSamples = new double[signalGeneratorCount][];

                        long startSampleIndex = i64SamplesOutputtedThreadMode;

                        List<SignalGeneratorM> listAllGens = new List<SignalGeneratorM>(signalGeneratorCount);
                        listAllGens.Add(this);
                        listAllGens.AddRange(m_listSlaves);
                        System.Threading.Tasks.Parallel.For(0, signalGeneratorCount, iGenCh => 
                        {
                            // Each channel gets its own copy of the start index because
                            // CalculateOutputSamples advances it by reference; all channels
                            // advance by the same count, so writing back only channel 0's value
                            // keeps the running total.
                            long startSampleIndexCh = startSampleIndex;
                            aSamples[iGenCh] = listAllGens[iGenCh].CalculateOutputSamples(iOutputSampleCount, ref startSampleIndexCh, dSampleInterval);
                            if (iGenCh == 0)
                            {
                                i64SamplesOutputtedThreadMode = startSampleIndexCh;
                            }
                        }
                        );

                        // Maybe this generator or its slave has been cancelled, stop now if so.
                        if (!m_bShouldGeneratorStop)
                            RaiseDataGeneratedEvent(aSamples, firstTimeStampOfTheseSamples, false);

                        i64LastOutputted = i64Now;
                    }

                    // Yields the CPU between clock checks.
                    System.Threading.Thread.Sleep(1);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // ResetAbort cancels the abort, so the loop ends through the stop flag and
                    // still clears the marker and raises Stopped.
                    System.Threading.Thread.ResetAbort();
                    m_bShouldGeneratorStop = true;
                }
                catch
                {
                    m_bShouldGeneratorStop = true;   // Exception occurred, request stop.
                }
            } // while(

            // Clearing the marker lets StartMe start this generator again.
            m_generatingTimerOrThread = null;
            if (m_masterGenerator == null)
                if (Stopped != null)
                    Stopped();
        }

        /// <summary>
        /// Raises DataGenerated with one sample array per channel on the calling thread: the
        /// dispatcher thread in timer mode, the generator thread otherwise. Nothing is raised after
        /// a stop request or when a master is set.
        /// </summary>
        private void RaiseDataGeneratedEvent(double[][] aSamples, double firstTimeStampOfTheseSamples, bool isTimer)
        {
            if (m_bShouldGeneratorStop)
                return;
            if (isTimer)
            {
                if (DataGenerated != null)
                    if (m_masterGenerator == null)
                        DataGenerated(new DataGeneratedEventArgs(aSamples, firstTimeStampOfTheseSamples, DataGeneratedStatus.Ok));
            }
            else
            {
                if (DataGenerated != null)
                    if (m_masterGenerator == null)
                        DataGenerated(new DataGeneratedEventArgs(aSamples, firstTimeStampOfTheseSamples, DataGeneratedStatus.Ok));
            }
        }
        #endregion

        /// <summary>
        /// Reports whether the license is valid. A cached success comes back at once with the
        /// stored error level unless a static key has changed. Otherwise the embedded resource is
        /// read and passed with the deployment key and the design-time flag to
        /// LicenseChecker.Validate, and a non-null license object counts as success.
        /// </summary>
        internal bool CheckLicense(object obj, out int errorLevel)
        {
            errorLevel = m_iAlfErrorLevel;
            if (m_bLicenseOk && !HasDeploymentKeyChanged && !HasUwpDeveloperKeyChanged)
                return m_bLicenseOk;

            // True when the component is hosted in a designer rather than in a running
            // application.
            bool isAtDesignTime = System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime;
            CustomLicense license = null;
            try
            {
                // The resource name is built from the assembly's simple name.
                string licFilePath = StaticTools.AssemblySimpleName + ".Resources.DoNotRemove.plh";
                byte[] b;
                using (System.IO.Stream stream = System.Reflection.Assembly.GetAssembly(GetType()).GetManifestResourceStream(licFilePath))
                {
                    using (System.IO.BinaryReader br = new System.IO.BinaryReader(stream))
                        b = br.ReadBytes((int)br.BaseStream.Length);
                }

                DateTime expireDateFromPlh;
                // The errorLevel written by Validate replaces the cached value handed out at the
                // top, and is then stored under the lock.
                license = LicenseChecker.Validate(obj.GetType(), new LicenseInstance(obj, DeploymentKey, isAtDesignTime),
                    b, out errorLevel, out expireDateFromPlh, ref m_featureNumbers, null, false);
                lock (m_alfErrorLevelLock)
                {
                    m_iAlfErrorLevel = errorLevel;
                }
            }
            catch { }   // Don't validate on exception.

            // The flags are cleared after every attempt; a failure is not cached, because
            // m_bLicenseOk is then false and the next call validates again.
            HasDeploymentKeyChanged = false;
            HasUwpDeveloperKeyChanged = false;
            m_bLicenseOk = license != null;
            return m_bLicenseOk;
        }

        #region IWeakEventListener Members
        /// <summary>
        /// Stores the event's Data1 as the error level that later CheckLicense calls hand out, and
        /// always reports the event as handled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            CustomDataEventArgs args = e as CustomDataEventArgs;
            lock (m_alfErrorLevelLock)
            {
                m_iAlfErrorLevel = args.Data1;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Computes outputSampleCount samples of this generator's summed waveform, starting after
        /// index samplesOutputted, and advances that index by the count. Sample i has time
        /// (samplesOutputted + i + 1) × sampleInterval, so a run from 0 begins one interval after
        /// start, which matches the time stamps ThreadLoop and timer_Tick publish.
        /// </summary>
        private double[] CalculateOutputSamples(int outputSampleCount, ref long samplesOutputted, double sampleInterval)
        {
            // A count of zero or less means no new sample is due; an empty array is returned and
            // the index stays unchanged.
            if (outputSampleCount <= 0)
                return new double[0];
            double[] aSamples;
            try
            {
                aSamples = new double[outputSampleCount];
            }
            catch (OutOfMemoryException)
            {
                // If allocation fails, a full collection is forced and the allocation is tried
                // once more; a second failure goes to the caller.
                GC.Collect();
                aSamples = new double[outputSampleCount];
            }
            #region Generate samples

            // Critical lock in order to keep the state of the component during one frame of samples. 
            // Individual components are not locked.
            lock (m_lockComps)
            {
                // The enabled components of each kind are copied into arrays, so the parallel loop
                // below reads a fixed set without walking the lists.
                List<SineComponent> listWaveFormSineComponents = m_listWaveFormSineComponents;
                int iEnabledSineCount = 0;
                foreach (SineComponent comp in listWaveFormSineComponents)
                    if (comp.m_bEnabled)
                        iEnabledSineCount++;
                SineComponent[] aSines = new SineComponent[iEnabledSineCount];
                int j = 0;
                foreach (SineComponent comp in listWaveFormSineComponents)
                    if (comp.m_bEnabled)
                        aSines[j++] = comp;

                List<SquareComponent> listWaveFormSquareComponents = m_listWaveFormSquareComponents;
                int iEnabledSquareCount = 0;
                foreach (SquareComponent comp in listWaveFormSquareComponents)
                    if (comp.m_bEnabled)
                        iEnabledSquareCount++;
                SquareComponent[] aSquares = new SquareComponent[iEnabledSquareCount];
                j = 0;
                foreach (SquareComponent comp in listWaveFormSquareComponents)
                    if (comp.m_bEnabled)
                        aSquares[j++] = comp;

                List<TriangleComponent> listWaveFormTriangleComponents = m_listWaveFormTriangleComponents;
                int iEnabledTriangleCount = 0;
                foreach (TriangleComponent comp in listWaveFormTriangleComponents)
                    if (comp.m_bEnabled)
                        iEnabledTriangleCount++;
                TriangleComponent[] aTriangles = new TriangleComponent[iEnabledTriangleCount];
                j = 0;
                foreach (TriangleComponent comp in listWaveFormTriangleComponents)
                    if (comp.m_bEnabled)
                        aTriangles[j++] = comp;

                List<RandomNoiseComponent> listWaveFormRandomNoiseComponents = m_listWaveFormRandomNoiseComponents;
                int iEnabledRandomNoiseCount = 0;
                foreach (RandomNoiseComponent comp in listWaveFormRandomNoiseComponents)
                    if (comp.m_bEnabled)
                        iEnabledRandomNoiseCount++;
                RandomNoiseComponent[] aRandomNoises = new RandomNoiseComponent[iEnabledRandomNoiseCount];
                j = 0;
                foreach (RandomNoiseComponent comp in listWaveFormRandomNoiseComponents)
                    if (comp.m_bEnabled)
                        aRandomNoises[j++] = comp;

                List<FrequencySineSweepComponent> listFrequencySineSweepComponents = m_listFrequencySweepSineComponents;
                int iEnabledFreqSineSweepCount = 0;
                if (listFrequencySineSweepComponents != null)
                    foreach (FrequencySineSweepComponent comp in listFrequencySineSweepComponents)
                        if (comp.m_bEnabled)
                            iEnabledFreqSineSweepCount++;
                FrequencySineSweepComponent[] aFreqSineSweeps = new FrequencySineSweepComponent[iEnabledFreqSineSweepCount];
                j = 0;
                if (listFrequencySineSweepComponents != null)
                    foreach (FrequencySineSweepComponent comp in listFrequencySineSweepComponents)
                        if (comp.m_bEnabled)
                            aFreqSineSweeps[j++] = comp;

                List<AmplitudeSineSweepComponent> listAmplitudeSineSweepComponents = m_listAmplitudeSweepSineComponents;
                int iEnabledAmplitudeSineSweepCount = 0;
                if (listAmplitudeSineSweepComponents != null)
                    foreach (AmplitudeSineSweepComponent comp in listAmplitudeSineSweepComponents)
                        if (comp.m_bEnabled)
                            iEnabledAmplitudeSineSweepCount++;
                AmplitudeSineSweepComponent[] aAmplitudeSineSweeps = new AmplitudeSineSweepComponent[iEnabledAmplitudeSineSweepCount];
                j = 0;
                if (listAmplitudeSineSweepComponents != null)
                    foreach (AmplitudeSineSweepComponent comp in listAmplitudeSineSweepComponents)
                        if (comp.m_bEnabled)
                            aAmplitudeSineSweeps[j++] = comp;

                // System.Random is not thread-safe, so one instance is shared and each draw below
                // locks it; it is created only when a noise component is enabled.
                Random rand = null;
                if (iEnabledRandomNoiseCount > 0)
                    rand = new Random();

                long lStartSampleIndex = samplesOutputted;
                // Samples do not depend on one another, so they are computed in parallel, and each
                // task writes only its own slot.
                System.Threading.Tasks.Parallel.For(0, outputSampleCount, i =>
                {
                    double time = (lStartSampleIndex + i + 1) * sampleInterval;
                    double value = 0;
                    // 1st, add the sine components.
                    SineComponent comp;
                    for (int c = 0; c < iEnabledSineCount; c++)
                    {
                        comp = aSines[c];
                        // The delay is in milliseconds and shifts the wave later in time; each
                        // component adds its own offset.
                        value += comp.m_dOffset + comp.m_dAmplitude * Math.Sin(2.0 * Math.PI * comp.m_dFrequency * (time - comp.m_dDelayMs / 1000));
                    }
                    // 2nd, add the noise components.
                    RandomNoiseComponent noise;
                    for (int c = 0; c < iEnabledRandomNoiseCount; c++)
                    {
                        noise = aRandomNoises[c];
                        lock (rand)
                            value += noise.GetRandomValue(rand);
                    }
                    // 3rd, add the square components.
                    SquareComponent comp2;
                    for (int c = 0; c < iEnabledSquareCount; c++)
                    {
                        comp2 = aSquares[c];
                        // Position within the current period after the delay; the output is high
                        // for the first symmetry fraction of the period. At 2 Hz, symmetry 0.5 and
                        // time 0.3 s, 0.3 % 0.5 = 0.3 is not below 0.25, so offset − |amplitude|
                        // is added.
                        double lengthOfSampleInSeconds = (time - comp2.m_dDelayMs / 1000) % (1.0 / comp2.m_dFrequency);
                        if (lengthOfSampleInSeconds < comp2.m_dSymmetry / comp2.m_dFrequency)
                            value = value + comp2.m_dOffset + Math.Abs(comp2.m_dAmplitude);
                        else
                            value = value + comp2.m_dOffset - Math.Abs(comp2.m_dAmplitude);
                    }
                    // 4th, add the triangle components.
                    TriangleComponent comp3;
                    for (int c = 0; c < iEnabledTriangleCount; c++)
                    {
                        comp3 = aTriangles[c];
                        // Piecewise-linear triangle over one period L, with h = symmetry × L / 2:
                        // it rises from 0 to amplitude on [0, h], falls to −amplitude by L − h,
                        // and returns to 0 at L. yValueB and yValueTo hold times on an axis
                        // shifted by −L/2, not y values.
                        double lengthOfOneOscillation = 1.0 / comp3.m_dFrequency; 
                        double tTime = (time - comp3.m_dDelayMs/1000) % lengthOfOneOscillation;
                        double halfOfSymmetryTime = comp3.m_dSymmetry * lengthOfOneOscillation / 2;
                        double yValueFrom, yValueA, yValueB, yValueTo;
                        if (tTime <= halfOfSymmetryTime)
                        {
                            yValueFrom = comp3.m_dAmplitude;
                            yValueA = 0;
                            yValueB = (-1) * lengthOfOneOscillation / 2 + halfOfSymmetryTime;
                            yValueTo = (-1) * lengthOfOneOscillation / 2;
                        }
                        else if (tTime <= lengthOfOneOscillation - halfOfSymmetryTime)
                        {
                            yValueA = comp3.m_dAmplitude;
                            yValueFrom = (-1) * comp3.m_dAmplitude;
                            yValueTo = (-1) * lengthOfOneOscillation / 2 + halfOfSymmetryTime;
                            yValueB = lengthOfOneOscillation / 2 - halfOfSymmetryTime;
                        }
                        else
                        {
                            yValueA = 0;
                            yValueFrom = (-1) * comp3.m_dAmplitude;
                            yValueTo = lengthOfOneOscillation / 2;
                            yValueB = lengthOfOneOscillation / 2 - halfOfSymmetryTime;
                        }
                        double yValue;
                        // Linear interpolation between the chosen branch's end points. At 1 Hz and
                        // symmetry 0.5 (h = 0.25), tTime 0.25 gives amplitude / 0.25 × 0.25 =
                        // amplitude in the first branch, and 0.75 gives −amplitude in the second.
                        double tTimeGraph = tTime - lengthOfOneOscillation / 2;
                        // A zero-length segment, such as the first branch when symmetry is 0,
                        // yields 0 instead of dividing by zero.
                        if (yValueB - yValueTo == 0)
                            yValue = 0;
                        else
                            yValue = (yValueFrom - yValueA) / (yValueB - yValueTo) * (tTimeGraph - yValueTo) + yValueA;
                        value = value + yValue + comp3.m_dOffset;

                    }
                    // 5th, Sine Sweep Frequency components
                    FrequencySineSweepComponent freqSinComp;
                    for (int c = 0; c < iEnabledFreqSineSweepCount; c++)
                    {
                        freqSinComp = aFreqSineSweeps[c];
                        // Linear chirp that starts over every duration: the phase π(f1 − f0)/D·t²
                        // + 2π·f0·t has instantaneous frequency f0 + (f1 − f0)·t/D, so D = 1 s and
                        // 10 to 20 Hz give 15 Hz at t = 0.5 s.
                        double durationInSec = freqSinComp.m_dDurationMs / 1000;
                        double timeMod = time % durationInSec;
                        double frequencyFrom = freqSinComp.m_dFrequencyFrom;
                        double frequencyTo = freqSinComp.m_dFrequencyTo;
                        value = value + freqSinComp.m_dOffset + freqSinComp.m_dAmplitude * Math.Sin(Math.PI * (frequencyTo - frequencyFrom) / durationInSec * timeMod * timeMod + 2.0 * Math.PI * frequencyFrom * timeMod);
                    }
                    // 6th, Sine Sweep Amplitude components
                    AmplitudeSineSweepComponent amplSinComp;
                    for (int c = 0; c < iEnabledAmplitudeSineSweepCount; c++)
                    {
                        amplSinComp = aAmplitudeSineSweeps[c];
                        // The amplitude moves linearly from AmplitudeFrom to AmplitudeTo over each
                        // duration and then starts over, so 0 to 2 over 2 s gives 0.5 at 0.5 s;
                        // the sine phase uses absolute time, not the wrapped time.
                        double durationInSec = amplSinComp.m_dDurationMs / 1000;
                        double timeMod = time % durationInSec;
                        double newAmplitude = amplSinComp.m_dAmplitudeFrom +
                            (amplSinComp.m_dAmplitudeTo - amplSinComp.m_dAmplitudeFrom) * timeMod / durationInSec;
                        value = value + amplSinComp.m_dOffset + newAmplitude * Math.Sin(2.0 * Math.PI * amplSinComp.m_dFrequency * time);
                    }
                    aSamples[i] = value * m_dFactor;
                }
                );
                // Advanced by the requested count inside the lock, so the caller's index moves
                // once per frame.
                samplesOutputted += outputSampleCount;
            } // lock (m_lockComps)
            #endregion

            return aSamples;
        }

        /// <summary>
        /// First tick in timer mode: raises Started, runs a normal tick, then replaces itself with
        /// timer_Tick so that Started is raised once. If that tick handled a stop and cleared the
        /// marker, timer_Tick is not attached.
        /// </summary>
        private void timer_TickFirst(Object sender, EventArgs e)
        {
            if (m_generatingTimerOrThread is DispatcherTimer)
            {
                if (Started != null)
                    Started(new StartedEventArgs(m_uiSamplingFrequency, sizeof(float) * 8, m_listSlaves.Count + 1));
                timer_Tick(sender, e);
                DispatcherTimer timer = sender as DispatcherTimer;
                if (timer != null)
                {
                    // Removal with a new delegate works because delegates for the same method and
                    // target compare equal.
                    timer.Tick -= new EventHandler(timer_TickFirst);
                    if (m_generatingTimerOrThread != null)
                        timer.Tick += new EventHandler(timer_Tick);
                }
            }
        }

        /// <summary>
        /// Regular tick. On a stop request it stops and detaches the timer, clears the marker and
        /// raises Stopped when there is no master; otherwise it follows ThreadLoop's frame logic
        /// using the timer-mode fields.
        /// </summary>
        private void timer_Tick(Object sender, EventArgs e)
        {
            if (m_bShouldGeneratorStop)
            {
                DispatcherTimer timer = sender as DispatcherTimer;
                if (timer != null)
                {
                    timer.Stop();
                    timer.Tick -= new EventHandler(timer_Tick);
                }
                m_generatingTimerOrThread = null;
                if (m_masterGenerator == null)
                    if (Stopped != null)
                        Stopped();
                return;
            }

            m_i64TicksNowTimerMode = DateTime.Now.Ticks;
            if (m_i64TicksNowTimerMode - m_i64TicksLastOutputtedTimerMode > m_i64OutputIntervalTicksTimerMode)
            {
                // As in ThreadLoop, the count comes from total elapsed time, so late or missed
                // ticks are made up by a larger frame.
                long count = (long)(TimeSpan.FromTicks(m_i64TicksNowTimerMode - m_i64StartTicksTimerMode).TotalSeconds * m_uiSamplingFrequency);
                int iOutputSampleCount = (int)(count - m_i64SamplesOutputtedTimerMode);

                int signalGeneratorCount = 1 + m_listSlaves.Count;
                double[][] aSamples = new double[signalGeneratorCount][];

                double firstTimeStampOfTheseSamples = (m_i64SamplesOutputtedTimerMode + 1) * m_dSampleIntervalTimerMode;
                List<SignalGeneratorM> listAllGens = new List<SignalGeneratorM>(signalGeneratorCount);
                listAllGens.Add(this);
                listAllGens.AddRange(m_listSlaves);
                long samplesOutputted = m_i64SamplesOutputtedTimerMode;
                System.Threading.Tasks.Parallel.For(0, signalGeneratorCount, iGenCh =>
                {
                    // Each channel works on its own copy of the index, and only channel 0's
                    // advanced value is written back.
                    long i64SamplesOutputtedChannel = samplesOutputted;
                    aSamples[iGenCh] = listAllGens[iGenCh].CalculateOutputSamples(iOutputSampleCount, ref i64SamplesOutputtedChannel, m_dSampleIntervalTimerMode);
                    if (iGenCh == 0)
                    {
                        m_i64SamplesOutputtedTimerMode = i64SamplesOutputtedChannel;
                    }
                }
                );

                RaiseDataGeneratedEvent(aSamples, firstTimeStampOfTheseSamples, true);

                // The next frame waits a full output interval from this tick.
                m_i64TicksLastOutputtedTimerMode = m_i64TicksNowTimerMode;
            }
        }

        /// <summary>
        /// Computes sampleCount samples for this generator and each slave, starting one sample
        /// interval after time zero, without touching any running thread, timer or their counters.
        /// All channels use this generator's sampling frequency, and this generator's array comes
        /// first.
        /// </summary>
        public double[][] GenerateBlock(int sampleCount)
        {
            int totalLength = 1 + m_listSlaves.Count;
            double[][] aSignals = new double[totalLength][];
            int nChannel = 0;
            long samplesOutput = 0;
            double dSampleInterval = 1.0 / m_uiSamplingFrequency;
            aSignals[nChannel++] = CalculateOutputSamples(sampleCount, ref samplesOutput, dSampleInterval);
            foreach (SignalGeneratorM slave in m_listSlaves)
            {
                // Reset so that each slave starts from the same time origin as channel 0.
                samplesOutput = 0;
                aSignals[nChannel++] = slave.CalculateOutputSamples(sampleCount, ref samplesOutput, dSampleInterval);
            }
            return aSignals;
        }
    }
}

/*
 * Generates synthetic signal samples by adding up enabled waveform components (sine, square,
 * triangle, random noise, frequency sweep and amplitude sweep) and hands them out in batches
 * through the DataGerated event. StartGeneration picks either a dedicated background thread
 * (ThreadSimulation) or a WPF DispatcherTimer (AutoGeneration, then TimerDispatch and
 * TimerDispatchOut). Both paths compare wall-clock time with the repaint frequency to work out how
 * many samples are due. They then call CreateValuesAt in parallel on this generator and on every
 * chained output. A non-null m_oTimer marks a running session, and m_ThreadStop, set by
 * StopGeneration, ends it before Stopped is raised. Static license state is shared by all
 * instances and consumed by IsOrIsDependedByProcessing, which caches a positive result until a
 * recheck is forced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ElvaRo.Licensing;

namespace ElvaRo.WPF.SignalProcessing
{
    #region DataGenerator
    /// <summary>
    /// Implements IWeakEventListener so CustomWeakEventManager can push license error codes into
    /// each instance. The constructor registers the instance and the finalizer unregisters it.
    /// </summary>
    internal sealed class DataGenerator : IWeakEventListener
    {
        internal const int BASEDEMOMODETIME = 14;
        const string NullString = "(From local registry)";
        internal const double MINAMP = 1;
        internal const int MINCHANNELS = 1;
        internal const bool MINCYCLICAL = false;
        internal const ThreadType MINPROCESSINGTYPE = ThreadType.Thread;
        internal const int MINREPAINTFREQ = 10000;
        internal const bool MINSHIFTLEFT = false;

        /// <summary>
        /// Sets the user id used in the license validation of the component
        /// and forces the license to be validated again.
        /// </summary>
        /// <param name="userId"> The validation key. A non-empty key must be deployable. </param>
        public static void UnlockSignalTools(string userId)
        {
            // The lock serializes concurrent unlock calls. A null or empty key skips the
            // deployability check and is stored exactly as given. A rejected key throws before any
            // static state changes.
            lock (_lockdomain)
            {
                if (!string.IsNullOrEmpty(userId))
                {
                    bool validUserId = LicenseChecker.IsDeployable(userId);
                    if (validUserId == false) { throw new System.ArgumentException("Invalid user id. Contact support@vendor.example for more info."); }
                }
                // This value is passed into LicenseInstance on the next validation run.
                DllLocationOnDisk = userId;
                ForceLicenseValidation = true; //true - Tells the component to forcedly recheck its license validation status
            }
        }

        /// <summary>
        /// The change flag is raised only when the id actually differs, so calling again with the
        /// same id does not trigger a new license check. IsOrIsDependedByProcessing clears the flag
        /// after it validates.
        /// </summary>
        public static void SetForcedAdvancedUserId(string userId)
        {
            lock (_lockforceduser)
            {
                if (userId != _forcedUserId)
                {
                    _forcedUserId = userId;
                    _forcedUserIdChanged = true;
                }
            }
        }
        #region GeneratorSource
        /// <summary>
        /// These statics are shared by every DataGenerator in the process.
        /// </summary>
        internal static string DllLocationOnDisk = string.Empty;
        /// <summary>
        /// Cleared by whichever instance validates next. Only that first instance rechecks; the
        /// others keep their cached m_bLicenseValid.
        /// </summary>
        internal static bool ForceLicenseValidation = false;
        private static readonly object _lockdomain = new object();
        private static string _forcedUserId = string.Empty;
        private static bool _forcedUserIdChanged = false;
        private static object _lockforceduser = new object();
        /// <summary>
        /// Multiplier applied to every summed sample in CreateValuesAt.
        /// </summary>
        internal double m_dFactor = 1.0;

        /// <summary>
        /// Starts at the logical processor count and is lowered in the constructor when the process
        /// affinity mask allows fewer cores.
        /// </summary>
        private int _nCPU = Environment.ProcessorCount;
        /// <summary>
        /// Chained generators sampled together with this one. In every batch, index 0 is this
        /// generator and the outputs follow in list order.
        /// </summary>
        internal List<DataGenerator> _outputs = new List<DataGenerator>();
        internal string m_Channels = "";
        internal bool m_bShiftLeft = true;
        /// <summary>
        /// CreateValuesAt holds this lock while it snapshots the enabled components and fills the
        /// sample buffer. It also advances the start index under the same lock.
        /// </summary>
        [NonSerialized] internal object m_lockGenerator = new object();
        /// <summary>
        /// Milliseconds between batches. The timer path clamps 0 to 1 ms. The thread path turns 0
        /// into a zero-tick threshold, so every 1 ms sleep cycle can emit a batch.
        /// </summary>
        internal uint m_nInterval = 1u;
        /// <summary>
        /// Samples per second; the step between samples is its reciprocal. For example, 10000 gives
        /// a step of 0.0001 s.
        /// </summary>
        internal uint m_nRepaintFrequency = 10000u;
        /// <summary>
        /// Starts true, so FireDataGenerated drops data until StartGeneration clears the flag.
        /// </summary>
        [NonSerialized] private volatile bool m_ThreadStop = true;
        /// <summary>
        /// Passed by ref to LicenseChecker.Validate, which may update it.
        /// </summary>
        internal byte[] m_licenseKey = LicenseResources.CreateKeyBuffer();
        /// <summary>
        /// Stays at int.MinValue until a code arrives, either from the weak event or from a
        /// validation run.
        /// </summary>
        private volatile int m_nLicenseErrorCode = int.MinValue;
        private object m_lockLicenseError = new object();
        /// <summary>
        /// Timer-path state. m_nMyElapsedTicks1 is the session start time and m_nTimerStart is the
        /// time of the last batch. m_nSleepTicks counts the samples already produced and
        /// m_oEpsilonTime is the sample step.
        /// </summary>
        private long m_nMyElapsedTicks1;
        private long m_nMyElapsedTicks2;
        private long m_nOffsetMyTicks;
        private long m_nSleepTicks;
        private long m_nTimerStart;
        private double m_oEpsilonTime;
        private double m_oTime;
        /// <summary>
        /// Null while idle. Otherwise it holds the worker Thread, the DispatcherTimer, or a plain
        /// placeholder object when m_LC_Generator is set.
        /// </summary>
        private object m_oTimer;
        [NonSerialized] private DataGeneratedEventHandler m_onDataGernerated;
        [NonSerialized] private StartedEventHandler m_onStarted;
        [NonSerialized] private StoppedEventHandler m_onStopped;

        /// <summary>
        /// Caches a successful validation so later calls skip reading the resource and calling
        /// Validate.
        /// </summary>
        [NonSerialized] internal bool
          m_bLicenseValid;

        /// <summary>
        /// For internal use
        /// </summary>
        internal SignalGenerator m_LC_Generator;

        internal bool m_bCyclical = false;

        /// <summary>
        /// ThreadType.Thread selects the background thread; any other value selects the
        /// DispatcherTimer path.
        /// </summary>
        internal ThreadType m_eProcessingType = ThreadType.Thread;

        internal List<RandomNoiseComponent> m_listNoiseComps;

        internal List<SquareComponent> m_listSquareComps;

        internal List<SineComponent> m_listSineComps;

        internal List<TriangleComponent>
          m_listTriangleComps;

        /// <summary>
        /// Unlike the four lists created in the constructor, the sweep lists may be null. Every
        /// reader here checks for that.
        /// </summary>
        internal List<FrequencySineSweepComponent> m_listFSweepComps;

        internal List<AmplitudeSineSweepComponent> m_listASweepComps;

        public DataGenerator()
        {
            CustomWeakEventManager.AddListener(this);
            // Only an affinity-based count that is positive and smaller than ProcessorCount
            // replaces the default.
            int cores = GetNumberOfCores();
            if (cores > 0 && cores < _nCPU)
            {
                _nCPU = cores;
            }
            m_listNoiseComps = new List<RandomNoiseComponent>();
            m_listSquareComps = new List<SquareComponent>();
            m_listSineComps = new List<SineComponent>();
            m_listTriangleComps = new List<TriangleComponent>();
        }

        ~DataGenerator()
        {
            CustomWeakEventManager.RemoveListener(this);
        }

        public override string ToString()
        {
            // Returns a string looked up from EncodedStrings by a fixed id.
            return EncodedStrings.Get(31906);
        }

        internal void AddOutput(DataGenerator output)
        {
            // Duplicates are ignored, so one output is never sampled twice in the same batch.
            if (!_outputs.Contains(output))
            {
                _outputs.Add(output);
            }
        }

        internal void RemoveOutput(DataGenerator output)
        {
            _outputs.Remove(output);
        }

        /// <summary>
        /// Stores Data1 of the event arguments as the current license error code, under
        /// m_lockLicenseError. Returning true reports the event as handled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            var data = e as CustomDataEventArgs;
            lock (m_lockLicenseError)
            {
                m_nLicenseErrorCode = data.Data1;
            }
            return true;
        }

        /// <summary>
        /// Returns the cached result when it is already valid and no recheck is forced. Otherwise
        /// it reads the embedded license resource, validates it against the controller's type,
        /// stores the resulting error code and caches whether a license came back. errorCode starts
        /// as the last known code, so it still has a value if validation throws.
        /// </summary>
        internal bool IsOrIsDependedByProcessing(object fromController, out int errorCode)
        {
            errorCode = m_nLicenseErrorCode; //Init assume the already possibly existing previous error from another locating manager
            //The verification can be explicitly forced in cases like changing current user
            if (m_bLicenseValid && !ForceLicenseValidation && !_forcedUserIdChanged)
            { return true; } //It was already verified positive verification
            CustomLicense license = null;
            try
            {
                // The resource name is built from the LicenseResources prefix, so it must match
                // how the license file is embedded in this assembly.
                string resourceName = LicenseResources.ResourcePrefix + "WPF.SignalProcessing.WelveLio.RuntimeLicense.lic";
                byte[] b;
                using (Stream stream = Assembly.GetAssembly(GetType()).GetManifestResourceStream(resourceName))
                {
                    using (var br = new BinaryReader(stream))
                    {
                        // Reads the whole resource into memory in one call, using the stream
                        // length.
                        b = br.ReadBytes((int)br.BaseStream.Length);
                    }
                }
                // The design-time flag comes from LicenseManager.UsageMode, so validation can tell
                // the designer apart from a running application.
                license = LicenseChecker.Validate(fromController.GetType(),
                    new LicenseInstance(fromController, DllLocationOnDisk,
                      LicenseManager.UsageMode == LicenseUsageMode.Designtime),
                    b, out errorCode, out DateTime dTimeUTC, ref m_licenseKey, null, false);
                lock (m_lockLicenseError)
                {
                    m_nLicenseErrorCode = errorCode;
                }
            }
            catch { }
            _forcedUserIdChanged = ForceLicenseValidation = false; //Staying here true would cause unnesessary license verification  (spined here even while without controls)
            // Validation is attempted only once per forced request. A failed attempt is not
            // retried until a new unlock or user change sets one of the flags again.
            m_bLicenseValid = license != null;

            return m_bLicenseValid;
        }

        /// <summary>
        /// Drops the batch once a stop has been requested. The event is suppressed while
        /// m_LC_Generator is set. In both branches the handler runs synchronously on the calling
        /// thread: the worker thread for the thread path, the dispatcher thread for the timer path.
        /// </summary>
        private void FireDataGenerated(double[][] chData, double tstamp, bool AsyncDispatch)
        {
            if (m_ThreadStop)
            {
                return;
            }
            if (AsyncDispatch)
            {
                if (m_onDataGernerated != null && m_LC_Generator == null)
                {
                    m_onDataGernerated(new DataGeneratedEventArgs(chData, tstamp, DataGeneratedStatus.Ok));
                }
            }
            else
            {
                if (m_onDataGernerated != null && m_LC_Generator == null)
                {
                    m_onDataGernerated(new DataGeneratedEventArgs(chData, tstamp, DataGeneratedStatus.Ok));
                }
            }
        }

        /// <summary>
        /// Lock-free add and remove. The delegate is recombined and swapped with CompareExchange,
        /// and the loop retries whenever another thread replaced the field between the read and the
        /// exchange.
        /// </summary>
        public event DataGeneratedEventHandler DataGerated
        {
            add
            {
                DataGeneratedEventHandler handler2;
                var _onDataGernerated = m_onDataGernerated;
                do
                {
                    handler2 = _onDataGernerated;
                    var handler3 = (DataGeneratedEventHandler)
                        Delegate.Combine(handler2, value);
                    _onDataGernerated = System.Threading.Interlocked.CompareExchange(
                        ref m_onDataGernerated, handler3, handler2);
                }
                while (_onDataGernerated != handler2);
            }
            remove
            {
                DataGeneratedEventHandler handler2;
                var _onDataGernerated = m_onDataGernerated;
                do
                {
                    handler2 = _onDataGernerated;
                    var handler3 = (DataGeneratedEventHandler)
                        Delegate.Remove(handler2, value);
                    _onDataGernerated = System.Threading.Interlocked.CompareExchange(
                        ref m_onDataGernerated, handler3, handler2);
                }
                while (_onDataGernerated != handler2);
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap retry pattern as DataGerated.
        /// </summary>
        public event StartedEventHandler Started
        {
            add
            {
                StartedEventHandler handler2;
                var _onStarted = m_onStarted;
                do
                {
                    handler2 = _onStarted;
                    var handler3 = (StartedEventHandler)
                        Delegate.Combine(handler2, value);
                    _onStarted = System.Threading.Interlocked.CompareExchange(
                        ref m_onStarted, handler3, handler2);
                }
                while (_onStarted != handler2);
            }
            remove
            {
                StartedEventHandler handler2;
                var _onStarted = m_onStarted;
                do
                {
                    handler2 = _onStarted;
                    var handler3 = (StartedEventHandler)
                        Delegate.Remove(handler2, value);
                    _onStarted = System.Threading.Interlocked.CompareExchange(
                        ref m_onStarted, handler3, handler2);
                }
                while (_onStarted != handler2);
            }
        }

        /// <summary>
        /// Uses the same compare-and-swap retry pattern as DataGerated.
        /// </summary>
        public event StoppedEventHandler Stopped
        {
            add
            {
                StoppedEventHandler handler2;
                var _onStopped = m_onStopped;
                do
                {
                    handler2 = _onStopped;
                    var handler3 = (StoppedEventHandler)
                        Delegate.Combine(handler2, value);
                    _onStopped = System.Threading.Interlocked.CompareExchange(
                        ref m_onStopped, handler3, handler2);
                }
                while (_onStopped != handler2);
            }
            remove
            {
                StoppedEventHandler handler2;
                var _onStopped = m_onStopped;
                do
                {
                    handler2 = _onStopped;
                    var handler3 = (StoppedEventHandler)
                        Delegate.Remove(handler2, value);
                    _onStopped = System.Threading.Interlocked.CompareExchange(
                        ref m_onStopped, handler3, handler2);
                }
                while (_onStopped != handler2);
            }
        }

        /// <summary>
        /// Returns the affinity-limited core count only when m_bShiftLeft is set, otherwise 1.
        /// </summary>
        private int GetCurrentNumberOfCores()
        {
            if (m_bShiftLeft)
            {
                return _nCPU;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Counts the set bits of the process affinity mask. For example, mask 0b1011 gives 3. A
        /// mask read as negative fails the loop condition at once and yields 0, which the
        /// constructor then ignores.
        /// </summary>
        private static int GetNumberOfCores()
        {
            //http://stackoverflow.com/questions/8932344/how-to-get-number-of-cores
            var proc = Process.GetCurrentProcess();
            long num = (long)proc.ProcessorAffinity;
            int numberOfCores = 0;
            checked
            {
                while (0L < num)
                {
                    if ((num & 0x0001) != 0)
                    {
                        numberOfCores++;
                    }
                    num /= 2;
                }
            }
            return numberOfCores;
        }


        /// <summary>
        /// Counts enabled components across all six lists through their Enabled property and skips
        /// null lists. StartGeneration uses the result to refuse starting when nothing would
        /// contribute.
        /// </summary>
        private int GetUsedComponentsCount()
        {
            int num = 0;

            if (m_listSineComps != null)
            {
                foreach (SineComponent comp in m_listSineComps)
                {
                    if (comp.Enabled)
                    {
                        num++;
                    }
                }
            }

            if (m_listSquareComps != null)
            {
                foreach (SquareComponent comp in m_listSquareComps)
                {
                    if (comp.Enabled)
                    {
                        num++;
                    }
                }
            }

            if (m_listTriangleComps != null)
            {
                foreach (TriangleComponent comp in m_listTriangleComps)
                {
                    if (comp.Enabled)
                    {
                        num++;
                    }
                }
            }

            if (m_listNoiseComps != null)
            {
                foreach (RandomNoiseComponent comp in m_listNoiseComps)
                {
                    if (comp.Enabled)
                    {
                        num++;
                    }
                }
            }

            if (m_listFSweepComps != null)
            {
                checked
                {
                    foreach (FrequencySineSweepComponent comp in m_listFSweepComps)
                    {
                        if (comp.Enabled)
                        {
                            num++;
                        }
                    }
                }
            }

            if (m_listASweepComps != null)
            {
                checked
                {
                    foreach (AmplitudeSineSweepComponent comp in m_listASweepComps)
                    {
                        if (comp.Enabled)
                        {
                            num++;
                        }
                    }
                }
            }
            return num;
        }

        internal void StartGeneration()
        {
            // A non-null m_oTimer means a session is already running, so repeated starts do
            // nothing.
            if ((m_oTimer) != null)
            {
                return;
            }
            m_ThreadStop = false;
            // With m_LC_Generator set, only a placeholder marks the session as running; no thread
            // or timer is created and the outputs are not started.
            if (m_LC_Generator != null)
            {
                m_oTimer = new object();
                return;
            }
            // Outputs inherit this generator's rate and interval before they start, so all of them
            // use the same sample step.
            foreach (DataGenerator output in _outputs)
            {
                output.m_nRepaintFrequency = m_nRepaintFrequency;
                output.m_nInterval = m_nInterval;
                output.StartGeneration();
            }
            if (m_eProcessingType == ThreadType.Thread)
            {
                ThreadGeneration();
                return;
            }
            else
            {
                AutoGeneration();
                return;
            }
        }

        private bool ThreadGeneration()
        {
            // When no component is enabled, this returns without a thread. m_oTimer stays null
            // even though m_ThreadStop is already false.
            if (GetUsedComponentsCount() < 1)
            {
                return false;
            }
            Thread thread = new Thread(new ThreadStart(ThreadSimulation));
            thread.Name = "LanneRen thread";
            m_oTimer = thread;
            thread.Start();
            return true;
        }

        private bool AutoGeneration()
        {
            if (m_oTimer != null)
            {
                return false;
            }
            if (GetUsedComponentsCount() < 1)
            {
                return false;
            }
            // The start time anchors the sample count: each tick computes the total samples due
            // since this moment.
            m_nMyElapsedTicks1 = DateTime.Now.Ticks;
            m_nOffsetMyTicks = TimeSpan.FromMilliseconds(m_nInterval).Ticks;
            m_nTimerStart = m_nMyElapsedTicks1;
            // Example: with a repaint frequency of 10000, the step is 0.0001 s.
            m_oEpsilonTime = 1.0 / m_nRepaintFrequency;
            m_nSleepTicks = 0L;
            m_oTime = m_oEpsilonTime;
            DispatcherTimer timer = new DispatcherTimer();
            // DispatcherTimer gets at least 1 ms, so an interval of 0 still produces a usable
            // period.
            timer.Interval = m_nInterval < 1 ? TimeSpan.FromMilliseconds(1) : TimeSpan.FromMilliseconds(m_nInterval);
            timer.Tick += TimerDispatch;
            m_oTimer = timer;
            timer.Start();
            return true;
        }

        /// <summary>
        /// Only requests the stop. The worker loop or the next timer tick sees m_ThreadStop, clears
        /// m_oTimer and raises Stopped. With m_LC_Generator set, m_oTimer is cleared directly and
        /// the outputs are left alone.
        /// </summary>
        internal void StopGeneration()
        {
            if (m_LC_Generator != null)
            {
                m_oTimer = null;
                return;
            }
            foreach (DataGenerator output in _outputs)
            {
                output.StopGeneration();
            }
            m_ThreadStop = true;
        }

        private void ThreadSimulation()
        {
            if (m_LC_Generator == null && m_onStarted != null)
            {
                // Reports the rate, the value 32 and the channel count (this generator plus its
                // outputs) to subscribers.
                m_onStarted(new StartedEventArgs(m_nRepaintFrequency, 32, _outputs.Count + 1));
            }
            long curr_ticks = DateTime.Now.Ticks;
            long timer_offset = TimeSpan.FromMilliseconds(m_nInterval).Ticks;
            long timer_start = curr_ticks;
            double rate = m_nRepaintFrequency;
            long elapsed = 0L;
            double time = 1.0 / rate;
            while (!m_ThreadStop)
            {
                try
                {
                    long tick_now = DateTime.Now.Ticks;
                    // A batch is produced only after more than the interval has passed since the
                    // last one. Between checks the loop sleeps about 1 ms.
                    if (tick_now - timer_start > timer_offset)
                    {
                        double seconds = TimeSpan.FromTicks(tick_now - curr_ticks).TotalSeconds;
                        // Example: at rate 10000, 0.0525 s after start, total is 525. If 500
                        // samples were already produced, nCount is 25 and tstamp is 501 × 0.0001 =
                        // 0.0501 s.
                        long total = (long)(seconds * rate);
                        int nCount = (int)(total - elapsed);
                        int generatorCount = 1 + _outputs.Count;
                        double[][] chData = new double[generatorCount][];
                        double tstamp = (elapsed + 1) * time;
                        long start_ticks = elapsed;
                        List<DataGenerator> generators = new List<DataGenerator>(generatorCount);
                        generators.Add(this);
                        generators.AddRange(_outputs);
                        // Each generator works on its own copy of the start index. Only index 0
                        // writes its advanced index back; the outputs stay aligned because they
                        // start from the same index and produce the same count.
                        Parallel.For(0, generatorCount, (output_idx) =>
                        {
                            var temp_ticks = start_ticks;
                            chData[output_idx] = generators[output_idx].CreateValuesAt(nCount, ref temp_ticks, time);
                            if (output_idx == 0)
                                elapsed = temp_ticks;
                        });
                        if (!m_ThreadStop)
                        {
                            FireDataGenerated(chData, tstamp, AsyncDispatch: false);
                        }
                        timer_start = tick_now;
                    }
                    System.Threading.Thread.Sleep(1);
                    continue;
                }
                catch (ThreadAbortException)
                {
                    Thread.ResetAbort();
                    m_ThreadStop = true;
                    continue;
                }
                catch
                {
                    m_ThreadStop = true;
                    continue;
                }
            }
            // Clearing the marker lets StartGeneration begin a new session.
            m_oTimer = null;
            if (m_LC_Generator == null && m_onStopped != null)
            {
                m_onStopped();
            }
        }

        /// <summary>
        /// Fills nCount samples at times (start + index + 1) × step, so consecutive batches
        /// continue without a gap or overlap. Then start advances by nCount. A count of zero or
        /// less returns an empty array and leaves start unchanged.
        /// </summary>
        private double[] CreateValuesAt(int nCount, ref long start, double dStepSeconds)
        {
            if (nCount <= 0)
            {
                return new double[0];
            }
            double[] values;
            try
            {
                values = new double[nCount];
            }
            catch (OutOfMemoryException)
            {
                GC.Collect();
                values = new double[nCount];
            }
            lock (m_lockGenerator)
            {
                // Snapshots of the enabled components, read through the m_bEnabled field, keep the
                // parallel loop working on stable arrays. The four base lists must be non-null
                // here; the sweep lists may be null.
                SineComponent[] sines = m_listSineComps.FindAll(comp => comp.m_bEnabled).ToArray();
                SquareComponent[] squares = m_listSquareComps.FindAll(comp => comp.m_bEnabled).ToArray();
                TriangleComponent[] triangles = m_listTriangleComps.FindAll(comp => comp.m_bEnabled).ToArray();
                RandomNoiseComponent[] noises = m_listNoiseComps.FindAll(comp => comp.m_bEnabled).ToArray();
                FrequencySineSweepComponent[] fSweeps = m_listFSweepComps != null
                    ? m_listFSweepComps.FindAll(comp => comp.m_bEnabled).ToArray()
                    : new FrequencySineSweepComponent[0];
                AmplitudeSineSweepComponent[] aSweeps = m_listASweepComps != null
                    ? m_listASweepComps.FindAll(comp => comp.m_bEnabled).ToArray()
                    : new AmplitudeSineSweepComponent[0];
                // One Random is shared by all parallel iterations and locked for each draw. The
                // order of the noise values across samples therefore depends on scheduling.
                Random random = noises.Length > 0 ? new Random() : null;
                long first = start;

                Parallel.For(0, nCount, (index) =>
                {
                    double t = (first + index + 1) * dStepSeconds;
                    double sum = 0.0;

                    foreach (SineComponent sine in sines)
                    {
                        // The delay is stored in milliseconds and converted to seconds before it
                        // shifts the phase.
                        sum += sine.m_dOffset + sine.m_dAmplitude * Math.Sin(2.0 * Math.PI * sine.m_dFrequency * (t - sine.m_dDelayMs / 1000.0));
                    }

                    foreach (RandomNoiseComponent noise in noises)
                    {
                        lock (random)
                        {
                            sum += noise.GetNoiseValue(random);
                        }
                    }

                    foreach (SquareComponent square in squares)
                    {
                        // The wave is high while the delayed phase falls within the symmetry
                        // fraction of the period. Example: 50 Hz with symmetry 0.5 gives a 0.02 s
                        // period that is high while the phase is below 0.01 s, outputting offset
                        // plus or minus |amplitude|.
                        bool high = (t - square.m_dDelayMs / 1000.0) % (1.0 / square.m_dFrequency) < square.m_dSymmetry / square.m_dFrequency;
                        sum += high
                            ? square.m_dOffset + Math.Abs(square.m_dAmplitude)
                            : square.m_dOffset - Math.Abs(square.m_dAmplitude);
                    }

                    foreach (TriangleComponent triangle in triangles)
                    {
                        // Splits the period into a rising, falling and rising-to-zero segment and
                        // interpolates linearly inside the active one. Example: period 1 s,
                        // symmetry 0.5 gives rise 0.25. Phase 0.1 is in the first segment and
                        // yields 0.4A. Phase 0.5 yields 0. Phase 0.9 yields -0.4A.
                        double period = 1.0 / triangle.m_dFrequency;
                        double phase = (t - triangle.m_dDelayMs / 1000.0) % period;
                        double rise = triangle.m_dSymmetry * period / 2.0;
                        double yStart, yEnd, xStart, xEnd;
                        if (phase <= rise)
                        {
                            yStart = 0.0;
                            yEnd = triangle.m_dAmplitude;
                            xStart = -period / 2.0;
                            xEnd = -period / 2.0 + rise;
                        }
                        else if (phase <= period - rise)
                        {
                            yStart = triangle.m_dAmplitude;
                            yEnd = -triangle.m_dAmplitude;
                            xStart = -period / 2.0 + rise;
                            xEnd = period / 2.0 - rise;
                        }
                        else
                        {
                            yStart = 0.0;
                            yEnd = -triangle.m_dAmplitude;
                            xStart = period / 2.0;
                            xEnd = period / 2.0 - rise;
                        }
                        double x = phase - period / 2.0;
                        // A zero-width segment yields 0 instead of dividing by zero.
                        double y = (xEnd - xStart == 0.0)
                            ? 0.0
                            : (yEnd - yStart) / (xEnd - xStart) * (x - xStart) + yStart;
                        sum += y + triangle.m_dOffset;
                    }

                    foreach (FrequencySineSweepComponent sweep in fSweeps)
                    {
                        double duration = sweep.m_dDurationMs / 1000.0;
                        // A linear chirp that restarts every duration. Its instantaneous frequency
                        // is fFrom + (fTo - fFrom) × ts / duration, which is the derivative of the
                        // phase term divided by 2π.
                        double ts = t % duration;
                        double fFrom = sweep.m_dFrequencyFrom;
                        double fTo = sweep.m_dFrequencyTo;
                        sum += sweep.m_dOffset + sweep.m_dAmplitude * Math.Sin(Math.PI * (fTo - fFrom) / duration * ts * ts + 2.0 * Math.PI * fFrom * ts);
                    }

                    foreach (AmplitudeSineSweepComponent sweep in aSweeps)
                    {
                        double duration = sweep.m_dDurationMs / 1000.0;
                        double ts = t % duration;
                        // The amplitude ramps linearly and restarts each duration, while the sine
                        // phase uses absolute t. Example: from 0 to 2 over 1 s, at t = 1.25 s ts
                        // is 0.25, giving amplitude 0.5.
                        double amplitude = sweep.m_dAmplitudeFrom + (sweep.m_dAmplitudeTo - sweep.m_dAmplitudeFrom) * ts / duration;
                        sum += sweep.m_dOffset + amplitude * Math.Sin(2.0 * Math.PI * sweep.m_dFrequency * t);
                    }

                    values[index] = sum * m_dFactor;
                });

                // Advancing start inside the lock keeps the batch bounds consistent with the
                // snapshot that was used.
                start += nCount;
            }
            return values;
        }

        /// <summary>
        /// Handles only the first tick. It raises Started (here without checking m_LC_Generator),
        /// processes that tick, and then swaps the handler so later ticks go straight to
        /// TimerDispatchOut.
        /// </summary>
        private void TimerDispatch(object sender, EventArgs e)
        {
            if (!(m_oTimer is DispatcherTimer timer))
            {
                return;
            }
            if (m_onStarted != null)
            {
                m_onStarted(new StartedEventArgs(m_nRepaintFrequency, 32, _outputs.Count + 1));
            }
            TimerDispatchOut(sender, e);
            timer.Tick -= TimerDispatch;
            timer.Tick += TimerDispatchOut;
        }

        private void TimerDispatchOut(object sender, EventArgs e)
        {
            // On a stop request the tick stops and detaches the timer, clears m_oTimer and raises
            // Stopped, so a later StartGeneration can create a new timer.
            if (m_ThreadStop)
            {
                if (sender is DispatcherTimer timer)
                {
                    timer.Stop();
                    timer.Tick -= TimerDispatchOut;
                }
                m_oTimer = null;
                if (m_LC_Generator == null && m_onStopped != null)
                {
                    m_onStopped();
                }
            }
            else
            {
                m_nMyElapsedTicks2 = DateTime.Now.Ticks;
                // Uses the same due-sample arithmetic as ThreadSimulation, with m_nSleepTicks as
                // the count of samples already produced.
                if (m_nMyElapsedTicks2 - m_nTimerStart > m_nOffsetMyTicks)
                {
                    double seconds = TimeSpan.FromTicks(m_nMyElapsedTicks2 - m_nMyElapsedTicks1).TotalSeconds;
                    long total = (long)(seconds * m_nRepaintFrequency);
                    int nCount = (int)(total - m_nSleepTicks);
                    int generatorCount = 1 + _outputs.Count;
                    double[][] chData = new double[generatorCount][];
                    double tstamp = ((m_nSleepTicks + 1) * m_oEpsilonTime);
                    List<DataGenerator> generators = new List<DataGenerator>(generatorCount);
                    generators.Add(this);
                    generators.AddRange(_outputs);
                    // Copied so every parallel task starts from the same index. Only the first
                    // generator's result replaces m_nSleepTicks.
                    var temp_ticks = m_nSleepTicks;
                    Parallel.For(0, generatorCount, (output_idx) =>
                    {
                        var temp_ticks2 = temp_ticks;
                        chData[output_idx] = generators[output_idx].CreateValuesAt(nCount, ref temp_ticks2, m_oEpsilonTime);
                        if (output_idx == 0)
                            m_nSleepTicks = temp_ticks2;
                    });
                    FireDataGenerated(chData, tstamp, AsyncDispatch: true);
                    // Measures the next interval from this tick, even when nCount turned out to be
                    // zero.
                    m_nTimerStart = m_nMyElapsedTicks2;
                }
            }
        }

        /// <summary>
        /// Produces one block synchronously for this generator and each output, always starting at
        /// index 0, and never touches the streaming counters. Example: nCount 4 at rate 10000
        /// samples times 0.0001 through 0.0004 s.
        /// </summary>
        public double[][] CreateValues(int nCount)
        {
            double[][] values = new double[1 + _outputs.Count][];
            int num = 0;

            long currentTicks = 0;

            double oEpsilonTime = 1.0 / m_nRepaintFrequency;
            values[num++] = CreateValuesAt(nCount, ref currentTicks, oEpsilonTime);

            foreach (DataGenerator output in _outputs)

            {
                // Reset so every output covers the same time span as this generator.
                currentTicks = 0;
                values[num++] = output.CreateValuesAt(nCount, ref currentTicks, oEpsilonTime);
            }

            return values;
        }
        #endregion
    }
    #endregion
}

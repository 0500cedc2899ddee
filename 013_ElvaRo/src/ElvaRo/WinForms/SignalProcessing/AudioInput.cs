/*
 * Records audio from a DirectSound capture device inside a WinForms user control and forwards it
 * as sample events. Turning IsInputEnabled on (through Start, StopRequest or the checkbox) starts
 * a background thread that raises Started and builds a capture buffer on the UI thread. The thread
 * then polls the looping buffer every 10 ms, copies new Int16 values into an AudioSampleCollector,
 * and finally releases DirectSound and raises Stopped. Each collector block goes through a license
 * check, which may replace the samples with zero arrays before the DataGenerated handlers run. The
 * volatile captureStopped flag ends the loop, and the format setters ignore new values while the
 * thread field is non-null.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using SharpDX.DirectSound;
using SharpDX.Multimedia;
using ElvaRo.Licensing;
using System.IO;

namespace ElvaRo.WinForms.SignalProcessing
{
    // ElvaRo.Core holds a global LicenseManager; this name means the framework's one.
    using LicenseManager = System.ComponentModel.LicenseManager;

    /// <summary>
    /// Interfaces audio input (recording) device.
    /// </summary>
    public sealed class AudioInput : UserControl
    {
        #region Fields

        /// <summary>
        /// Guards writes to customLicenseData1, which come from the aggregator callback and from
        /// CheckLicense on the capture thread.
        /// </summary>
        [NonSerialized]
        private object thisLock = new object();

        /// <summary>
        /// Created by InternalSetupDirectSound, polled by the capture loop and disposed by
        /// ReleaseDirectSound; it is null whenever no capture is set up.
        /// </summary>
        [NonSerialized]
        private CaptureBuffer soundBuffer = null;

        /// <summary>
        /// Starts at int.MinValue until a value arrives from the aggregator or from validation.
        /// CheckLicense hands it out as the initial appSaysVersionNumber, and a positive value
        /// makes the sample handler zero the samples.
        /// </summary>
        [NonSerialized]
        private volatile int customLicenseData1 = int.MinValue; // License restrictions

        /// <summary>
        /// Created once in the constructor and reused by every capture run. The capture loop writes
        /// its RawData and WriteIndex while holding its SyncRoot.
        /// </summary>
        [NonSerialized]
        private AudioSampleCollector sampleCollector = null;

        /// <summary>
        /// Device object that owns soundBuffer. It is assigned only after the buffer has been
        /// created successfully.
        /// </summary>
        [NonSerialized]
        private DirectSoundCapture capture;
        /// <summary>
        /// Non-null from thread start until near the end of OnCapturing. IsInputEnabled reads it as
        /// the running flag, and the format setters check it to refuse changes.
        /// </summary>
        [NonSerialized]
        private Thread thread = null;
        /// <summary>
        /// Kept in a field so that the finalizer unsubscribes the same delegate instance that the
        /// constructor subscribed.
        /// </summary>
        [NonSerialized]
        private Action<object, CustomDataEventArgs> customDataReceiver;
        /// <summary>
        /// Passed to every InternalUtils.InvokeHandlers call in this class and exposed as
        /// ThreadInvoking.
        /// </summary>
        internal bool onThreadNotifyEvents = false;
        /// <summary>
        /// Null means no device is chosen, and InternalSetupDirectSound then returns false.
        /// </summary>
        internal RecordingDeviceInfo recordingDevice = null;
        /// <summary>
        /// Result of the last validation in CheckLicense. While it is false, every call to
        /// CheckLicense validates again.
        /// </summary>
        [NonSerialized]
        internal bool isSelfDllLicensed = false;

        internal bool isStereo = DefaultIsStereo;
        internal int bitsPerSample = DefaultBitPerSample;
        internal int samplesPerSecond = DefaultSamplesPerSecond;
        /// <summary>
        /// Kept within 0 to 100 by the Volume setter and by the trackbar range. The trackbar Scroll
        /// handler writes it directly even while capturing.
        /// </summary>
        internal int volumePercent = MaxVolumePercent;
        [NonSerialized]
        internal byte[] licenseData = InternalUtils.CreateLicenseBuffer();
        [NonSerialized]
        internal volatile bool captureStopped = true;

        /// <summary>
        /// Backing delegates for the three events, updated by the compare-and-swap accessors below
        /// and cleared by Dispose and the finalizer.
        /// </summary>
        [NonSerialized]
        private DataGeneratedEventHandler dataGenerated;
        [NonSerialized]
        private StartedEventHandler started;
        [NonSerialized]
        private StoppedEventHandler stopped;

        #endregion Fields


        #region Constants

        internal const int DefaultBitPerSample = 16;
        internal const int DefaultSamplesPerSecond = 44100;
        internal const bool DefaultIsStereo = true;
        /// <summary>
        /// Exists so that RecordingDevice can name it in its DefaultValue attribute.
        /// </summary>
        internal const RecordingDeviceInfo DefaultRecordingDeviceInfo = null;
        internal const bool DefaultIsInputEnabled = false;
        internal const int MaxVolumePercent = 100;
        /// <summary>
        /// Used only as an index into licenseData, in the sample handler.
        /// </summary>
        internal const int Version = 7;

        #endregion Constants


        #region Events

        /// <summary>
        /// Event for new samples.
        /// </summary>
        public event DataGeneratedEventHandler DataGenerated
        {
            // Lock-free add. It reads the current delegate, builds the combined one, and stores it
            // only if the field still holds what was read. Otherwise it retries with the value
            // another thread stored, so concurrent subscriptions are not lost.
            add
            {
                DataGeneratedEventHandler prevHandler;
                DataGeneratedEventHandler curHandler = dataGenerated;
                do
                {
                    prevHandler = curHandler;
                    DataGeneratedEventHandler newHandler = (DataGeneratedEventHandler)Delegate.Combine(prevHandler, value);
                    // CompareExchange returns the value the field held before the call, so a
                    // mismatch with prevHandler means another thread changed it in between.
                    curHandler = System.Threading.Interlocked.CompareExchange(ref dataGenerated, newHandler, prevHandler);
                }
                while (curHandler != prevHandler);
            }

            // Same retry loop using Delegate.Remove. Removing a handler that was never added
            // leaves the list as it is, and removing the last one leaves null.
            remove
            {
                DataGeneratedEventHandler prevHandler;
                DataGeneratedEventHandler curHandler = dataGenerated;
                do
                {
                    prevHandler = curHandler;
                    DataGeneratedEventHandler newHandler = (DataGeneratedEventHandler)Delegate.Remove(prevHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange(ref dataGenerated, newHandler, prevHandler);
                }
                while (curHandler != prevHandler);
            }
        }

        /// <summary>
        /// Event when Started.
        /// </summary>
        public event StartedEventHandler Started
        {
            // Same compare-and-swap pattern as DataGenerated, applied to the started field.
            add
            {
                StartedEventHandler prevHandler;
                StartedEventHandler curHandler = started;
                do
                {
                    prevHandler = curHandler;
                    StartedEventHandler newHandler = (StartedEventHandler)Delegate.Combine(prevHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange(ref started, newHandler, prevHandler);
                }
                while (curHandler != prevHandler);
            }

            // Removal with the same retry loop on started.
            remove
            {
                StartedEventHandler prevHandler;
                StartedEventHandler curHandler = started;
                do
                {
                    prevHandler = curHandler;
                    StartedEventHandler newHandler = (StartedEventHandler)Delegate.Remove(prevHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange(ref started, newHandler, prevHandler);
                }
                while (curHandler != prevHandler);
            }
        }

        /// <summary>
        /// Event when Stopped.
        /// </summary>
        public event StoppedEventHandler Stopped
        {
            // Same compare-and-swap pattern, applied to the stopped field.
            add
            {
                StoppedEventHandler prevHandler;
                StoppedEventHandler curHandler = stopped;
                do
                {
                    prevHandler = curHandler;
                    StoppedEventHandler newHandler = (StoppedEventHandler)Delegate.Combine(prevHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange(ref stopped, newHandler, prevHandler);
                }
                while (curHandler != prevHandler);
            }

            // Removal with the same retry loop on stopped.
            remove
            {
                StoppedEventHandler prevHandler;
                StoppedEventHandler curHandler = stopped;
                do
                {
                    prevHandler = curHandler;
                    StoppedEventHandler newHandler = (StoppedEventHandler)Delegate.Remove(prevHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange(ref stopped, newHandler, prevHandler);
                }
                while (curHandler != prevHandler);
            }
        }

        #endregion Events

        #region Constructors and Destructors

        /// <summary>
        /// Constructs an instance.
        /// </summary>
        public AudioInput()
        {
            customDataReceiver = new Action<object, CustomDataEventArgs>(MethodsCustomDataEventReceiver);
            // Subscribes so that broadcast license data reaches this instance through
            // MethodsCustomDataEventReceiver.
            CustomWeakEventAggregator.Subscribe(customDataReceiver);
            sampleCollector = new AudioSampleCollector();
            dataGenerated = null;
            started = null;
            stopped = null;
            // Builds the child controls, reads the initial volume and checkbox state, and selects
            // the first recording device, if there is one.
            UI_InitializeComponents();
        }


        /// <summary>
        /// Component finalizer.
        /// </summary>
        ~AudioInput()
        {
            // Clearing the handlers and setting captureStopped ends any capture loop still running
            // for this instance.
            CustomWeakEventAggregator.Unsubscribe(customDataReceiver);
            dataGenerated = null;
            started = null;
            stopped = null;
            captureStopped = true;
        }

        #endregion


        #region Eventhandler Methods

        
        /// <summary>
        /// Called for each aggregator broadcast, on whatever thread raises it. It only records
        /// Data1 for the next CheckLicense call.
        /// </summary>
        private void MethodsCustomDataEventReceiver(object sender, CustomDataEventArgs e)
        {
            lock (thisLock)
            {
                customLicenseData1 = e.Data1;
            }
        }

        /// <summary>
        /// Runs on the collector's thread for each block of samples. If the component is
        /// unlicensed, the app-supplied number is positive, or licenseData[Version] is zero, the
        /// block is replaced. The replacement has the same shape, all zeros: a stereo block of 2
        /// signals by 1024 values becomes two new double[1024].
        /// </summary>
        private void MethodsForStreamerEventHandlerOnDataGeneratedp(DataGeneratedEventArgs e)
        {
            int appSaysVersionNumber;
            CheckLicense(this, out appSaysVersionNumber);
            if (isSelfDllLicensed == false || appSaysVersionNumber > 0 || licenseData[Version] == 0)
            {
                int iNumberOfSignals = e.Samples.Length;
                // The length is taken from the first signal, and every replacement array gets that
                // length.
                int iNumberOfSamplesInOneSignal = e.Samples[0].Length;
                e.Samples = new double[iNumberOfSignals][];
                for (int i = 0; i < iNumberOfSignals; i++)
                {
                    e.Samples[i] = new double[iNumberOfSamplesInOneSignal];
                }
            }
            // Handlers receive the same args object, which may now carry the zeroed arrays.
            InternalUtils.InvokeHandlers(this, this.onThreadNotifyEvents, this.dataGenerated, new object[] { e });
        }
        
        #endregion


        #region Licensing   

        /// <summary>
        /// Returns isSelfDllLicensed. appSaysVersionNumber defaults to the last value received.
        /// Validation runs only when this instance is not yet licensed or a new deployment key was
        /// set. It reads an embedded resource from the assembly of this control's runtime type and
        /// passes the bytes to LicenseChecker.Validate.
        /// </summary>
        internal bool CheckLicense(object sender, out int appSaysVersionNumber)
        {
            appSaysVersionNumber = customLicenseData1;
            if (isSelfDllLicensed == false || mustValidateLicense)
            {
                // Uses the framework LicenseManager, through the alias at the top, to tell design
                // time from run time.
                bool designMode = (LicenseManager.UsageMode == LicenseUsageMode.Designtime);
                CustomLicense license = null;
                try
                {
                    string resource = InternalUtils.ResourcePrefix + ObfuscatedString.f_015(ObfuscatedString.StringType_20);

                    byte[] bytes = null;
                    // Any exception in this block, including a missing resource that yields a null
                    // stream, is swallowed by the empty catch and leaves license null.
                    using (Stream stream = Assembly.GetAssembly(this.GetType()).GetManifestResourceStream(resource))
                    {
                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            // Reads the whole resource at once. Its length is cast to int.
                            bytes = reader.ReadBytes((int)(reader.BaseStream.Length));
                        }
                    }

                    DateTime dtAppExpiresls;
                    // The expiry output is not used afterwards. licenseData may be rewritten
                    // through the ref argument.
                    license = LicenseChecker.Validate(sender.GetType(), new LicenseInstance(sender, deploymentKey, designMode), bytes, out appSaysVersionNumber, out dtAppExpiresls, ref this.licenseData, null, false);
                    lock (thisLock)
                    {
                        // Stored under thisLock so that the next call starts from the validated
                        // number.
                        this.customLicenseData1 = appSaysVersionNumber;
                    }
                }
                catch { }
                // This flag is static, so the first instance that checks clears it for all
                // instances. Instances that are already licensed then skip validation.
                mustValidateLicense = false;
                // A failed validation leaves isSelfDllLicensed false, so the next sample block
                // validates again.
                this.isSelfDllLicensed = (license != null);
            }
            return this.isSelfDllLicensed;
        }

        #endregion


        #region Very important methods

        /// <summary>
        /// Tries to create a capture buffer on the currently selected device.
        /// </summary>
        private bool InternalSetupDirectSound()
        {
            // The references are dropped without being disposed. OnCapturing calls
            // ReleaseDirectSound before calling this method.
            this.soundBuffer = null;
            this.capture = null;

            if (this.recordingDevice == null)
                return false;

            try
            {
                DirectSoundCapture capture = new DirectSoundCapture(this.recordingDevice.DriverGuid);

                int iFinishedChannelCount = (this.isStereo) ? 2 : 1;
                // Bytes per frame, which is also the block alignment. Stereo 16-bit gives 2*16/8 =
                // 4 bytes, and mono 8-bit gives 1.
                int byteRate = iFinishedChannelCount * this.bitsPerSample / 8;

                // Set the audio recording format.
                WaveFormat waveFormat = WaveFormat.CreateCustomFormat(
                    WaveFormatEncoding.Pcm,
                    this.samplesPerSecond,
                    iFinishedChannelCount,
                    byteRate * this.samplesPerSecond,
                    byteRate,
                    this.bitsPerSample);

                // Set the recording buffer description.
                CaptureBufferDescription bufferDescription =
                    new CaptureBufferDescription();
                // The buffer holds two seconds of audio. At the defaults that is 4*44100*2 =
                // 352800 bytes.
                bufferDescription.BufferBytes = waveFormat.AverageBytesPerSecond*2;
                bufferDescription.Format = waveFormat;

                // Creating the buffer can throw for a format the device rejects. The catch below
                // then reports failure.
                this.soundBuffer = new CaptureBuffer(capture, bufferDescription);

                // Assigned only after the buffer exists, so a failed setup leaves both fields
                // null.
                this.capture = capture;
            }
            catch
            {
                this.soundBuffer = null;
                this.capture = null;
                return false;
            }

            return true;
        }

        internal void StartCapturing()
        {
            // Starts a thread only if none is running. Unlike the IsInputEnabled setter, it leaves
            // captureStopped alone; OnCapturing sets it once the collector starts.
            if (this.thread == null)
            {
                this.thread = new Thread(new ThreadStart(OnCapturing));
                thread.Name = ObfuscatedString.f_015(ObfuscatedString.StringType_21);
                this.thread.Start();
            }
        }


        /// <summary>
        /// This is the capture thread body. It raises Started, sets up DirectSound on the UI
        /// thread, polls the looping buffer into the collector until captureStopped turns true, then
        /// cleans up and raises Stopped.
        /// </summary>
        private void OnCapturing()
        {
            // Notify
            InternalUtils.InvokeHandlers(this, this.onThreadNotifyEvents, this.started, new object[] { new StartedEventArgs(this.samplesPerSecond, this.bitsPerSample, ((this.isStereo) ? 2 : 1)) });

            // Drops any buffer or device left over from an earlier run before building new ones.
            this.ReleaseDirectSound();
            bool isSetupOk = false;
            // Invoke runs the setup on the UI thread and blocks until it finishes, so isSetupOk is
            // final before the check below. It needs the control's window handle to exist.
            base.Invoke(new Action(() =>
            {
                isSetupOk = this.InternalSetupDirectSound();
                // The handler is detached while Checked is set, so that the change does not
                // re-enter IsInputEnabled. A failed setup unchecks the box.
                this.recordingEnabledCheckBox.CheckedChanged -= new EventHandler(this.OnRecordingEnabledCheckedChanged);
                this.recordingEnabledCheckBox.Checked = isSetupOk;
                this.recordingEnabledCheckBox.CheckedChanged += new EventHandler(this.OnRecordingEnabledCheckedChanged);
            }));

            if (isSetupOk == true)
            {
                // Byte offset in the capture buffer up to which data has already been copied.
                int prevPos = 0;
                int newValueCount = 0;
                bool hasNewValues = false;

                // The same object the collector locks, so it never sees RawData and WriteIndex
                // half-updated.
                object collectLock = this.sampleCollector.SyncRoot;

                // Subscribe on data
                this.sampleCollector.DataGenerated += new DataGeneratedEventHandler(MethodsForStreamerEventHandlerOnDataGeneratedp);
                // If the collector cannot start, captureStopped is set to true and the loop below
                // is skipped. Cleanup and Stopped still follow.
                if (this.sampleCollector.Start(this.soundBuffer.Capabilities.BufferBytes) == false)
                {
                    // The loop below is skipped, but the buffer stop, unsubscribe and cleanup
                    // after it still run.
                    this.captureStopped = true;
                }
                else
                {
                    this.captureStopped = false;
                    // Start
                    this.soundBuffer.Start(true);
                }

                // No more notifications required, the buffer just loops on itself.
                int currentVolume = this.volumePercent;
                // Each pass measures how many bytes the capture cursor moved since prevPos,
                // converts that to Int16 values, and copies them into the collector.
                while (this.captureStopped == false)
                {
                    int capturePos = this.soundBuffer.CurrentRealPosition;
                    if (capturePos < prevPos)
                    {
                        // Cursor wrapped past the buffer end. With 352800 bytes, prevPos 352000
                        // and capturePos 800, this gives (352800-352000+800)/2 = 800 values. The
                        // division by 2 is because each Int16 takes two bytes.
                        newValueCount = (this.soundBuffer.Capabilities.BufferBytes - prevPos + capturePos) / 2;
                        hasNewValues = true;
                    }
                    else if (capturePos > prevPos)
                    {
                        // Plain forward move. For example, prevPos 1000 and capturePos 4528 give
                        // 1764 values. Equal positions leave hasNewValues false.
                        newValueCount = (capturePos - prevPos) / 2;
                        hasNewValues = true;
                    }

                    // The trackbar scroll handler writes volumePercent directly while capturing. The
                    // change is applied to the collector here, once per poll.
                    if (this.volumePercent != currentVolume)
                    {
                        currentVolume = this.volumePercent;
                        // Maps percent to a 0 to 1 factor, for example 75 becomes 0.75.
                        this.sampleCollector.Volume = this.volumePercent / 100.0f;
                    }


                    if (hasNewValues == true)
                    {
                        lock (collectLock)
                        {
                            // Read raw
                            this.soundBuffer.Read<Int16>(this.sampleCollector.RawData, this.sampleCollector.WriteIndex, newValueCount, prevPos, LockFlags.None);
                            // Advances by the number of values just copied into RawData.
                            this.sampleCollector.WriteIndex += newValueCount;
                        }
                        hasNewValues = false;
                    }

                    // Updated on every pass, so the next delta is measured from the position just
                    // read.
                    prevPos = capturePos;
                    // At the defaults, 176400 bytes arrive per second, about 1764 bytes or 882
                    // values per 10 ms poll. The two-second buffer leaves plenty of room if a poll
                    // is late.
                    Thread.Sleep(10);
                }
                this.soundBuffer.Stop();

                // No more data flow
                this.sampleCollector.DataGenerated -= new DataGeneratedEventHandler(MethodsForStreamerEventHandlerOnDataGeneratedp);

                // The handler is removed before the collector stops.
                this.sampleCollector.Stop();
            }

            this.ReleaseDirectSound();
            // Cleared before Stopped is raised. From this point IsInputEnabled reads false, the
            // format setters accept values again, and a new start can create a thread.
            this.thread = null;
            try
            {
                this.recordingEnabledCheckBox.CheckedChanged -= new EventHandler(this.OnRecordingEnabledCheckedChanged);

                // Usually true here because this code runs on the capture thread. The surrounding
                // catch absorbs failures such as an already disposed control.
                if (base.InvokeRequired)
                {
                    base.Invoke(new Action(() => this.recordingEnabledCheckBox.Checked = false));
                }
                else
                {
                    this.recordingEnabledCheckBox.Checked = false;
                }

                this.recordingEnabledCheckBox.CheckedChanged += new EventHandler(this.OnRecordingEnabledCheckedChanged);
            }
            catch { }

            // Notify
            InternalUtils.InvokeHandlers(this, this.onThreadNotifyEvents, this.stopped, new object[0]);
        }

        /// <summary>
        /// The buffer is stopped and disposed before its device. Each step has its own try, so a
        /// failure in the first does not skip the second, and both fields end up null either way.
        /// </summary>
        private void ReleaseDirectSound()
        {
            try
            {
                if (this.soundBuffer != null)
                {
                    this.soundBuffer.Stop();
                    this.soundBuffer.Dispose();
                    this.soundBuffer = null;
                }
            }
            catch
            {
                this.soundBuffer = null;
            }
            try
            {
                if (this.capture != null)
                {
                    this.capture.Dispose();
                    this.capture = null;
                }
            }
            catch
            {
                this.capture = null;
            }
        }


        #endregion


        // ------------------------------------------- PROPERTIES -------------------------------------------
        #region Methods Properties, SoundRecorder DLL specific

        // Static
        private static readonly object readonlyclass = new object();
        /// <summary>
        /// Static parent Deployment Key to all LanneRen .NET self-instantiating components -classes.
        /// </summary>
        internal static string deploymentKey = string.Empty;
        // Static
        internal static bool mustValidateLicense = false;

        #endregion


        #region Properties

        /// <summary>
        /// Bits per sample, i.e. how many bits are allocated per one sample.
        /// </summary>
        [Category("AudioInput")]
        [Description("Bits per sample, i.e. how many bits are allocated per one sample.")]
        [DefaultValue(DefaultBitPerSample)]
        public int BitsPerSample
        {
            get { return bitsPerSample; }
            set
            {
                // Ignored while a capture thread exists.
                if (this.thread != null)
                    return;
                // Only 8 and 16 are kept. Any other value, such as 24, becomes 16.
                if (value != 8 && value != DefaultBitPerSample)
                {
                    value = DefaultBitPerSample;
                }
                bitsPerSample = value;
            }
        }

        /// <summary>
        /// State of this instance (enabled or not).
        /// </summary>
        [Category("AudioInput")]
        [Description("State of this instance (enabled or not).")]
        [DefaultValue(DefaultIsInputEnabled)]
        public bool IsInputEnabled
        {
            // Stays true after a stop request until the thread has finished its cleanup.
            get { return thread!=null; }
            set
            {
                if (value == true)
                {
                    if (thread == null)
                    {
                        // Cleared before the thread starts, so that a flag left at true cannot end
                        // the new loop.
                        this.captureStopped = false;
                        this.thread = new Thread(new ThreadStart(OnCapturing));
                        this.thread.Name =  ObfuscatedString.f_015( ObfuscatedString.StringType_22);
                        this.thread.Start();
                    }
                }
                else
                {
                    // Only raises the flag. The thread notices it on its next poll and ends on its
                    // own.
                    this.captureStopped = true;
                }

                // The checkbox is synced only when the control has a parent. The handler is
                // detached so that this write does not call back into the setter.
                if (base.Parent != null)
                {
                    this.recordingEnabledCheckBox.CheckedChanged -= new EventHandler(this.OnRecordingEnabledCheckedChanged);
                    if (base.InvokeRequired)
                    {
                        base.Invoke(new Action(() => this.recordingEnabledCheckBox.Checked = value));
                    }
                    else
                    {
                        this.recordingEnabledCheckBox.Checked = value;
                    }
                    this.recordingEnabledCheckBox.CheckedChanged += new EventHandler(this.OnRecordingEnabledCheckedChanged);
                }
            }
        }

        /// <summary>
        /// Is audio stereo or mono.
        /// </summary>
        [Category("AudioInput")]
        [Description("Is audio stereo or mono.")]
        [DefaultValue(true)]
        public bool IsStereo
        {
            get { return isStereo; }
            set
            {
                // Ignored while a capture thread exists. The channel count is read only when the
                // next capture sets up its buffer.
                if (this.thread != null)
                    return;
                isStereo = value;
            }
        }

        /// <summary>
        /// Windows recording device used for audio playback.
        /// </summary>
        [Category("AudioInput")]
        [Description("Windows recording device used for audio playback.")]
        [DefaultValue(DefaultRecordingDeviceInfo)]
        public RecordingDeviceInfo RecordingDevice
        {
            get { return this.recordingDevice; }
            set
            {
                // Ignored while capturing. The device is looked up by DriverGuid among the devices
                // present now, and the enumerated instance is stored. A null value is looked up as
                // Guid.Empty, and if nothing matches, recordingDevice becomes null.
                if (this.thread != null)
                    return;
                bool occ = false;

                Guid driverID = Guid.Empty;
                if (value != null)
                {
                    driverID = value.DriverGuid;
                }

                foreach (RecordingDeviceInfo info in GetRecordingDevices())
                {
                    if (info.DriverGuid == driverID)
                    {
                        this.recordingDevice = info;
                        // Setting SelectedItem can raise SelectedIndexChanged, whose handler also
                        // writes recordingDevice from the combo box selection.
                        if (base.InvokeRequired)
                        {
                            // Slow
                            if (base.Parent != null)
                            {
                                base.Invoke(new Action(() => this.recordingDeviceComboBox.SelectedItem = info));
                            }
                        }
                        else
                        {
                            // Fast
                            this.recordingDeviceComboBox.SelectedItem = value;
                        }

                        occ = true;
                        break;
                    }
                }

                if (occ == false)
                {
                    this.recordingDevice = null;
                }
            }
        }

        /// <summary>
        /// Sampling frequency, i.e. how many samples are generated per second.
        /// </summary>
        [Category("AudioInput")]
        [Description("Sampling frequency, i.e. how many samples are generated per second.")]
        [DefaultValue(DefaultSamplesPerSecond)]
        public int SamplesPerSecond
        {
            get { return samplesPerSecond; }
            set
            {
                // Ignored while capturing. Negative values become 0, and there is no upper limit.
                if (this.thread != null)
                    return;
                if (value < 0)
                {
                    samplesPerSecond = 0;
                }
                else
                {
                    samplesPerSecond = value;
                }
            }
        }

        /// <summary>
        /// Are events automatically synchronized to the main UI thread.
        /// </summary>
        [Category("AudioInput")]
        [Description("Are events automatically synchronized to the main UI thread.")]
        [DefaultValue(false)]
        public bool ThreadInvoking
        {
            get { return this.onThreadNotifyEvents; }
            set
            {
                // Read on each event dispatch, so a change applies from the next event on.
                this.onThreadNotifyEvents = value;
            }
        }

        /// <summary>
        /// Volume (0-100).
        /// </summary>
        [Category("AudioInput")]
        [Description("Volume (0-100).")]
        [DefaultValue(MaxVolumePercent)]
        public int Volume
        {
            get { return this.volumePercent; }
            set
            {
                // Clamps only when no capture runs: 150 becomes 100 and -5 becomes 0. While
                // capturing, this setter leaves volumePercent as it is and only updates the
                // trackbar and label.
                if (this.thread == null)
                {
                    if (value > MaxVolumePercent)
                    {
                        this.volumePercent = MaxVolumePercent;
                    }
                    else if (value < 0)
                    {
                        this.volumePercent = 0;
                    }
                    else
                    {
                        this.volumePercent = value;
                    }
                }

                // Update UI components if required
                if (base.Parent != null)
                {
                    if (base.InvokeRequired)
                    {
                        base.Invoke(new Action(() =>
                        {
                            this.volumeTrackBar.Value = value;
                            this.volumeValueLabel.Txt = value.ToString();
                        }));
                        // Returns so that the same-thread UI update below does not also run.
                        return;
                    }
                    this.volumeTrackBar.Value = value;
                    this.volumeValueLabel.Txt = value.ToString();
                }
            }
        }

        #endregion


        
        #region UI component Methods


        internal void UI_InitializeComponents()
        {
            this.InitializeComponent();

            // Takes the trackbar's initial value of 100 as the volume. An unchecked box then sets
            // captureStopped to true.
            this.volumePercent = this.volumeTrackBar.Value;
            this.captureStopped = !this.recordingEnabledCheckBox.Checked;

            this.recordingDeviceComboBox.Items.Clear();
            List<RecordingDeviceInfo> devices = GetRecordingDevices();
            // With no devices, the combo box stays empty and recordingDevice stays null, so
            // starting a capture unchecks the box again.
            if (devices.Count > 0)
            {
                foreach (RecordingDeviceInfo recordingDeviceInfo in devices)
                {
                    this.recordingDeviceComboBox.Items.Add(recordingDeviceInfo);
                }
                // Goes through the RecordingDevice setter, so the combo box selection follows the
                // chosen device.
                RecordingDevice = devices[0];
            }
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. Clearing the handlers and the flag
            // below follows the same pattern as the finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            dataGenerated = null;
            started = null;
            stopped = null;
            // Setting captureStopped ends the capture loop, and the cleared handlers get no more
            // events.
            this.captureStopped = true;
            base.Dispose(disposing);
        }

        #endregion


        #region Public Methods

        #region GetRecordingDevices

        /// <summary>
        /// Retrieves information about active recording devices on the system.
        /// </summary>
        /// <returns>Recording device list.</returns>
        public static List<RecordingDeviceInfo> GetRecordingDevices()
        {
            // Enumerates capture devices on every call and builds new RecordingDeviceInfo objects
            // each time. Callers therefore compare devices by DriverGuid, not by reference.
            List<DeviceInformation> devices = DirectSoundCapture.GetDevices();

            List<RecordingDeviceInfo> infoTwo =
                new List<RecordingDeviceInfo>(devices.Count);

            foreach (DeviceInformation device in devices)
            {
                infoTwo.Add(new RecordingDeviceInfo(device.Description, device.DriverGuid, device.ModuleName));
            }

            return infoTwo;
        }

        #endregion


        /// <summary>
        /// Turns a user toggle into a start or stop. The setter then rewrites Checked with this
        /// handler detached.
        /// </summary>
        private void OnRecordingEnabledCheckedChanged(object sender, EventArgs e)
        {
            if (this.recordingEnabledCheckBox.Checked)
            {
                // Start
                IsInputEnabled = true;
            }
            else
            {
                // Stop
                IsInputEnabled = false;
            }
        }

        private void OnRecordingDeviceSelectedIndexChanged(object sender, EventArgs e)
        {
            // Writes the field directly, bypassing the thread check in RecordingDevice. A change
            // made during capture takes effect at the next start.
            RecordingDeviceInfo info = this.recordingDeviceComboBox.SelectedItem as RecordingDeviceInfo;
            if (info == null)
            {
                this.recordingDevice = null;
                return;
            }
            this.recordingDevice = info;
        }

        private void OnVolumeTrackBarScroll(object sender, EventArgs e)
        {
            // Writes the field even while capturing. The capture loop applies the change on its
            // next poll. The trackbar range of 0 to 100 keeps the value in bounds.
            this.volumePercent = this.volumeTrackBar.Value;
            this.volumeValueLabel.Txt = this.volumePercent.ToString();
        }

        
        #region Start/Stop

        /// <summary>
        /// Starts sound input (if not already started).
        /// </summary>
        /// <seealso cref="StopRequest"/>
        public void Start()
        {
            // Returns as soon as the thread is started. Started is raised from that thread.
            IsInputEnabled = true;
        }

        /// <summary>
        /// Initializes sound input stopping sequence (if not already initialized).
        /// </summary>
        /// <seealso cref="Start"/>
        public void StopRequest()
        {
            // Returns immediately. Stopped signals when capture has actually ended.
            IsInputEnabled = false;
        }

        #endregion Start/Stop



        private void OnParentChanged(object sender, EventArgs e)
        {
            // The Volume setter skips UI updates when there is no parent, so the trackbar and
            // label catch up with the field here.
            if (base.Parent != null)
            {
                this.volumeTrackBar.Value = this.volumePercent;
                this.volumeValueLabel.Txt = this.volumePercent.ToString();
            }
        }


        #endregion Public Methods


        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;



        /// <summary>
        /// All of these controls dock left. The last one added to Controls, the checkbox, ends up
        /// leftmost, which matches the Location values set in InitializeComponent.
        /// </summary>
        private CheckBox recordingEnabledCheckBox;
        private Panel spacerPanel1;
        private UserControlLabel deviceCaptionLabel;
        private Panel spacerPanel2;
        private ComboBox recordingDeviceComboBox;
        private Panel spacerPanel3;
        private UserControlLabel volumeCaptionLabel;
        private TrackBar volumeTrackBar;
        private Panel spacerPanel4;
        private Panel spacerPanel5;
        private UserControlLabel volumeValueLabel;


        /// <summary>
        /// Initialize components.
        /// </summary>
        private void InitializeComponent()
        {
            this.recordingEnabledCheckBox = new CheckBox();
            this.spacerPanel1 = new Panel();
            this.spacerPanel2 = new Panel();
            this.recordingDeviceComboBox = new ComboBox();
            this.spacerPanel3 = new Panel();
            this.volumeTrackBar = new TrackBar();
            this.spacerPanel4 = new Panel();
            this.spacerPanel5 = new Panel();
            this.volumeValueLabel = new UserControlLabel();
            this.volumeCaptionLabel = new UserControlLabel();
            this.deviceCaptionLabel = new UserControlLabel();
            ((System.ComponentModel.ISupportInitialize)(this.volumeTrackBar)).BeginInit();
            base.SuspendLayout();
            // 
            // recordingEnabledCheckBox
            // 
            this.recordingEnabledCheckBox.AutoSize = true;
            this.recordingEnabledCheckBox.Dock = DockStyle.Left;
            this.recordingEnabledCheckBox.Location = new System.Drawing.Point(0, 0);
            this.recordingEnabledCheckBox.Margin = new Padding(4);
            this.recordingEnabledCheckBox.Name = ObfuscatedString.f_015( ObfuscatedString.StringType_23);
            this.recordingEnabledCheckBox.Size = new System.Drawing.Size(82, 28);
            this.recordingEnabledCheckBox.TabIndex = 0;
            this.recordingEnabledCheckBox.Text =  ObfuscatedString.f_015(ObfuscatedString.StringType_24);
            this.recordingEnabledCheckBox.UseVisualStyleBackColor = true;
            this.recordingEnabledCheckBox.CheckedChanged += new EventHandler(this.OnRecordingEnabledCheckedChanged);
            // 
            // spacerPanel1
            // 
            this.spacerPanel1.Dock = DockStyle.Left;
            this.spacerPanel1.Location = new System.Drawing.Point(82, 0);
            this.spacerPanel1.Margin = new Padding(4);
            this.spacerPanel1.Name =  ObfuscatedString.f_015(ObfuscatedString.StringType_25);
            this.spacerPanel1.Size = new System.Drawing.Size(11, 28);
            this.spacerPanel1.TabIndex = 16;
            // 
            // spacerPanel2
            // 
            this.spacerPanel2.Dock = DockStyle.Left;
            this.spacerPanel2.Location = new System.Drawing.Point(215, 0);
            this.spacerPanel2.Margin = new Padding(4);
            this.spacerPanel2.Name = ObfuscatedString.f_015( ObfuscatedString.StringType_26);
            this.spacerPanel2.Size = new System.Drawing.Size(11, 28);
            this.spacerPanel2.TabIndex = 18;
            this.spacerPanel2.Visible = false;
            // 
            // recordingDeviceComboBox
            // 
            this.recordingDeviceComboBox.Dock = DockStyle.Left;
            this.recordingDeviceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.recordingDeviceComboBox.FormattingEnabled = true;
            this.recordingDeviceComboBox.Location = new System.Drawing.Point(226, 0);
            this.recordingDeviceComboBox.Margin = new Padding(4);
            this.recordingDeviceComboBox.Name = ObfuscatedString.f_015( ObfuscatedString.StringType_27);
            this.recordingDeviceComboBox.Size = new System.Drawing.Size(255, 24);
            this.recordingDeviceComboBox.TabIndex = 19;
            this.recordingDeviceComboBox.SelectedIndexChanged += new EventHandler(this.OnRecordingDeviceSelectedIndexChanged);
            // 
            // spacerPanel3
            // 
            this.spacerPanel3.Dock = DockStyle.Left;
            this.spacerPanel3.Location = new System.Drawing.Point(481, 0);
            this.spacerPanel3.Margin = new Padding(4);
            this.spacerPanel3.Name = ObfuscatedString.f_015( ObfuscatedString.StringType_28);
            this.spacerPanel3.Size = new System.Drawing.Size(11, 28);
            this.spacerPanel3.TabIndex = 20;
            // 
            // volumeTrackBar
            // 
            this.volumeTrackBar.Dock = DockStyle.Left;
            this.volumeTrackBar.Location = new System.Drawing.Point(562, 0);
            this.volumeTrackBar.Margin = new Padding(4);
            this.volumeTrackBar.Maximum = MaxVolumePercent;
            this.volumeTrackBar.Name =  ObfuscatedString.f_015(ObfuscatedString.StringType_29);
            this.volumeTrackBar.Size = new System.Drawing.Size(139, 28);
            this.volumeTrackBar.TabIndex = 23;
            this.volumeTrackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.volumeTrackBar.Value = MaxVolumePercent;
            this.volumeTrackBar.Scroll += new EventHandler(this.OnVolumeTrackBarScroll);
            // 
            // spacerPanel4
            // 
            this.spacerPanel4.Dock = DockStyle.Left;
            this.spacerPanel4.Location = new System.Drawing.Point(551, 0);
            this.spacerPanel4.Margin = new Padding(4);
            this.spacerPanel4.Name = ObfuscatedString.f_015( ObfuscatedString.StringType_30);
            this.spacerPanel4.Size = new System.Drawing.Size(11, 28);
            this.spacerPanel4.TabIndex = 22;
            this.spacerPanel4.Visible = false;
            // 
            // spacerPanel5
            // 
            this.spacerPanel5.Dock = DockStyle.Left;
            this.spacerPanel5.Location = new System.Drawing.Point(701, 0);
            this.spacerPanel5.Margin = new Padding(4);
            this.spacerPanel5.Name = ObfuscatedString.f_015( ObfuscatedString.StringType_31);
            this.spacerPanel5.Size = new System.Drawing.Size(11, 28);
            this.spacerPanel5.TabIndex = 25;
            this.spacerPanel5.Visible = false;
            // 
            // volumeValueLabel
            // 
            this.volumeValueLabel.Dock = DockStyle.Left;
            this.volumeValueLabel.Location = new System.Drawing.Point(712, 0);
            this.volumeValueLabel.Margin = new Padding(5);
            this.volumeValueLabel.Name = ObfuscatedString.f_015( ObfuscatedString.StringType_32);
            this.volumeValueLabel.Size = new System.Drawing.Size(32, 28);
            this.volumeValueLabel.TabIndex = 26;
            this.volumeValueLabel.Txt = ObfuscatedString.f_015(ObfuscatedString.StringType_33);
            // 
            // volumeCaptionLabel
            // 
            this.volumeCaptionLabel.Dock = DockStyle.Left;
            this.volumeCaptionLabel.Location = new System.Drawing.Point(492, 0);
            this.volumeCaptionLabel.Margin = new Padding(5);
            this.volumeCaptionLabel.Name = ObfuscatedString.f_015( ObfuscatedString.StringType_34);
            this.volumeCaptionLabel.Size = new System.Drawing.Size(59, 28);
            this.volumeCaptionLabel.TabIndex = 21;
            this.volumeCaptionLabel.Txt =  ObfuscatedString.f_015(ObfuscatedString.StringType_35);
            // 
            // deviceCaptionLabel
            // 
            this.deviceCaptionLabel.Dock = DockStyle.Left;
            this.deviceCaptionLabel.Location = new System.Drawing.Point(93, 0);
            this.deviceCaptionLabel.Margin = new Padding(5);
            this.deviceCaptionLabel.Name = ObfuscatedString.f_015( ObfuscatedString.StringType_36);
            this.deviceCaptionLabel.Size = new System.Drawing.Size(122, 28);
            this.deviceCaptionLabel.TabIndex = 17;
            this.deviceCaptionLabel.Txt = ObfuscatedString.f_015(ObfuscatedString.StringType_37);
            // 
            // AudioInput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.Controls.Add(this.volumeValueLabel);
            base.Controls.Add(this.spacerPanel5);
            base.Controls.Add(this.volumeTrackBar);
            base.Controls.Add(this.spacerPanel4);
            base.Controls.Add(this.volumeCaptionLabel);
            base.Controls.Add(this.spacerPanel3);
            base.Controls.Add(this.recordingDeviceComboBox);
            base.Controls.Add(this.spacerPanel2);
            base.Controls.Add(this.deviceCaptionLabel);
            base.Controls.Add(this.spacerPanel1);
            base.Controls.Add(this.recordingEnabledCheckBox);
            base.Margin = new Padding(4);
            base.Name =  ObfuscatedString.f_015(ObfuscatedString.StringType_38);
            base.Size = new System.Drawing.Size(753, 28);
            base.ParentChanged += new EventHandler(this.OnParentChanged);
            ((System.ComponentModel.ISupportInitialize)(this.volumeTrackBar)).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();

        }
        #endregion


        #region Statics

        /// <summary>
        /// Sets static deployment key for all self-instantiating components/classes in this DLL.<br />
        /// May only be called before creating any components. Calling this method removes any licensing limitations.
        /// </summary>
        /// <param name="deploymentKey">Deployment key.</param>
        public static void SetDeploymentKey(string deploymentKey)
        {
            // A static lock, so key changes made from different threads do not interleave.
            lock (readonlyclass)
            {
                // A null or empty key is stored without checking. A non-empty key must pass
                // LicenseChecker.IsDeployable, or an ArgumentException is thrown and nothing
                // changes.
                if(string.IsNullOrEmpty(deploymentKey) == false && LicenseChecker.IsDeployable(deploymentKey)==false)
                {
                    throw new ArgumentException( ObfuscatedString.f_015(ObfuscatedString.StringType_39));
                }
                // The key is static, so every instance uses it the next time it validates.
                AudioInput.deploymentKey = deploymentKey;

                // User may be exchanging deployment keys, revalidate requesting license ASAP
                AudioInput.mustValidateLicense = true;
            }
        }
        #endregion


        // -------------------------------------------
        #region Nested types

        /// <summary>
        /// Enumerator type for samples acquistion stautes.
        /// </summary>
        public enum OnNewSamplesStatus
        {
            /// <summary>
            /// Ok.
            /// </summary>
            Ok,
            /// <summary>
            /// Unknown error.
            /// </summary>
            UnknownError
        }

        /// <summary>
        /// EventHandler to notify about that new samples are available.
        /// </summary>
        /// <param name="samplesLeftRight">Array of samples.</param>
        /// <param name="status">Other info about packet, i.e. maybe its corrupted, are we late in handling packets or buffering in general etc.</param>
        public delegate void OnNewSamplesEventHandler(double[][] samplesLeftRight, OnNewSamplesStatus status);

        #endregion Nested types
    }
}

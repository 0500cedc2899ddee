/*
 * Captures PCM audio from a selected DirectSound recording device and hands it, as per-channel
 * sample arrays, to subscribers of DataGenerated. _start launches a recording thread running
 * _record. That thread raises Started, has the UI dispatcher build the device and a two-second
 * looping capture buffer through CapturingVars and _Initialize, then polls the buffer every 10 ms
 * and copies new 16-bit samples into the shared AudioInputWorker array under the worker's lock.
 * The worker's own thread converts the samples and raises its event, which Notify_DataGenerated
 * forwards. Setting m_bWaveReadStop ends the loop; the worker is then told to stop, the
 * DirectSound objects are disposed and Stopped is raised.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;

using SharpDX;
using SharpDX.Multimedia;
using SharpDX.DirectSound;
using System.Reflection;
using System.IO;
using ElvaRo.Licensing;
using ElvaRo.WPF.SignalProcessing;

namespace ElvaRo.WPF.SignalTools
{
    /// <summary>
    /// Using this tool enables the user to capture audio from a recording device or microphone.
    /// Device is required for this component. AudioInput tool provides data for SpectrumAnalyzer or RealtimeSpectrogram.
    /// </summary>
    internal sealed class AudioInput : FrameworkElement, IWeakEventListener
    {
        #region Public types

        /// <summary>
        /// Status of captured data.
        /// </summary>
        public enum CaptureStatus : int
        {
            Ok = 0,
            Failed = 1,
        }

        /// <summary>
        /// Captured samples with their status.
        /// </summary>
        public class CapturedData
        {
            public double[][] Samples;
            public CaptureStatus Status;

            public CapturedData(double[][] _samples, CaptureStatus _status)
            {
                Samples = _samples;
                Status = _status;
            }
        }

        /// <summary>
        /// Handler for captured data.
        /// </summary>
        /// <param name="_data"></param>
        public delegate void CapturedDataEventHandler(CapturedData _data);

        #endregion

        #region Public events

        /// <summary>
        /// Occurs when new measurement data is generated. DataGeneratedEventArgs contains the generated sample, current Timestamp and DataGeneratedStatus.
        /// </summary>
        internal event DataGeneratedEventHandler DataGenerated;

        /// <summary>
        /// Occurs when the device processing is started. Arguments contain measurement capture settings used.
        /// </summary>
        internal event StartedEventHandler Started;

        /// <summary>
        /// Occurs when the device processing is stopped.
        /// </summary>
        internal event StoppedEventHandler Stopped;

        #endregion

        #region Fields

        [NonSerialized]
        private CaptureBuffer captureBuffer = null;

        [NonSerialized]
        AudioInputWorker m_oAudioThread;

        [NonSerialized]
        private DirectSoundCapture capture;

        [NonSerialized]
        private Thread m_oThread;

        internal bool m_bStop = false;

        /// <summary>
        /// Device opened by _Initialize; when it is null, _Initialize returns false and _record
        /// skips capture, going straight to closing and raising Stopped.
        /// </summary>
        internal RecordingDeviceInfo m_oSelectedDevice;

        [NonSerialized]
        internal bool m_bHasNewDataAvail = false;

        #endregion

        #region Fields

        [NonSerialized]
        private object m_oSyncEventGenerated = new object();
        /// <summary>
        /// Holds the last value received from a weak event or from license validation, and is
        /// handed back through HasLicense's out parameter; writes happen under
        /// m_oSyncEventGenerated.
        /// </summary>
        [NonSerialized]
        private volatile int m_iLevel = int.MinValue;

        /// <summary>
        /// Capture format and volume start at the constants below; format fields take effect only
        /// at the next _Initialize, while m_iVolume is polled by _record during capture.
        /// </summary>
        internal bool m_bStereo = true;
        internal int m_iBitsPerChannel = m_nBitsPerChannel;
        internal int m_iSampleRateHz = m_nSampleRateHz;
        internal int m_iVolume = m_nVolume;

        /// <summary>
        /// Indicates if audio capture was stopped. True by default on tool initialization.
        /// </summary>
        [NonSerialized]
        internal volatile bool m_bWaveReadStop = true;

        #endregion

        #region Consts

        /// <summary>
        /// Bits per channel (8 or 16). 16 by default.
        /// </summary>
        internal const int m_nBitsPerChannel = 16;
        /// <summary>
        /// Sets sample rate. 44100 by default.
        /// </summary>
        internal const int m_nSampleRateHz = 44100;
        /// <summary>
        /// Is stereo capture enabled. True by default.
        /// </summary>
        internal const bool m_bDefaultStereo = true;
        /// <summary>
        /// Recording device to capture audio. Default device is used when the object is not one of the enumerated devices. Null by default.
        /// </summary>
        internal const RecordingDeviceInfo m_selectedDevice = null;
        /// <summary>
        /// Gets or sets whether tool is Active.
        /// </summary>
        internal const bool m_bActive = false;
        /// <summary>
        /// Volume from 0 to 100 percent.
        /// </summary>
        internal const int m_nVolume = 100;
        internal const int m_nLevelCount = 14;

        #endregion

        /// <summary>
        /// Registers with CustomWeakEventManager so ReceiveWeakEvent can update m_iLevel, and
        /// creates the single worker that every recording run reuses.
        /// </summary>
        public AudioInput()
        {
            CustomWeakEventManager.AddListener(this);

            m_oAudioThread = new AudioInputWorker();
            // This handler is added here; _record removes any copy before adding its own, so
            // while recording it runs once per block.
            m_oAudioThread.DataGenerated += Notify_DataGenerated;

            //empty events (fast checking in the scanning thread)
            DataGenerated = null;
            Started = null;
            Stopped = null;
        }

        /// <summary>
        /// Finalizer: unregisters, drops all subscribers and sets m_bWaveReadStop so a capture loop
        /// still running in _record leaves its loop.
        /// </summary>
        ~AudioInput()
        {
            CustomWeakEventManager.RemoveListener(this);

            //empty events (fast checking in the scanning thread)
            this.DataGenerated = null;
            this.Started = null;
            this.Stopped = null;

            m_bWaveReadStop = true;
        }

        /// <summary>
        /// Stores Data1 of the incoming CustomDataEventArgs as the new m_iLevel and reports the
        /// event as handled.
        /// </summary>
        bool System.Windows.IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            CustomDataEventArgs a = e as CustomDataEventArgs;
            lock (this.m_oSyncEventGenerated)
            {
                m_iLevel = a.Data1;
            }
            return true;
        }

        /// <summary>
        /// Runs on the worker's thread rather than the UI thread, so DataGenerated handlers that
        /// touch WPF elements need to marshal to the dispatcher themselves.
        /// </summary>
        private void Notify_DataGenerated(DataGeneratedEventArgs _dataArg)
        {
            if (DataGenerated != null)
            {
                this.DataGenerated(_dataArg);
            }
        }

        private static readonly object s_lockLicense = new object();

        internal static string s_strLicenseDeployment = string.Empty;
        internal static bool s_forceHasRuntimeLicense = false;
        [NonSerialized]
        internal byte[] m_bytesToChecksum = Extras.GetChecksumBytes();
        [NonSerialized]
        internal bool _isAudioInputLicensed = false;

        /// <summary>
        /// Returns the cached result unless no license has been found yet or SetDeploymentLicense
        /// forced a recheck. n receives m_iLevel, which is replaced by the validator's value when a
        /// check runs. Any exception while reading the embedded resource or validating leaves cl
        /// null, so the result becomes false instead of an exception reaching the caller.
        /// </summary>
        internal bool HasLicense(object sender, out int n)
        {
            n = m_iLevel;

            if (!_isAudioInputLicensed || s_forceHasRuntimeLicense)
            {
                bool bDesign = (LicenseManager.UsageMode == LicenseUsageMode.Designtime);
                CustomLicense cl = null;

                try
                {
                    // The resource name is built from Extras.RESOURCE_DLLNAME plus a string from
                    // Strings.Get, and the whole resource stream is read into a for the validator.
                    string sResourceName = Extras.RESOURCE_DLLNAME + Strings.Get(32205);

                    byte[] a;
                    DateTime d;
                    using (Stream input = Assembly.GetAssembly(this.GetType()).GetManifestResourceStream(sResourceName))
                    {
                        using (BinaryReader b = new BinaryReader(input))
                        { a = b.ReadBytes((int)b.BaseStream.Length); }
                    }
                    cl = LicenseChecker.Validate(sender.GetType(), new LicenseInstance(sender, s_strLicenseDeployment, bDesign), a, out n, out d, ref this.m_bytesToChecksum, null, false);
                    lock (m_oSyncEventGenerated)
                    {
                        m_iLevel = n;
                    }
                }
                catch { }
                // The force flag is static and is cleared by whichever instance rechecks first, so
                // other instances already holding a positive cached result keep it.
                s_forceHasRuntimeLicense = false;
                this._isAudioInputLicensed = cl != null;
            }
            return this._isAudioInputLicensed;
        }

        /// <summary>
        /// Sets the license deployment ID and forces the license to be checked again.
        /// </summary>
        /// <param name="_deploymentId"></param>
        public static void SetDeploymentLicense(string _deploymentId)
        {
            // Null or empty ids are stored without the deployability check; any other id must pass
            // it, or an ArgumentException is thrown and the stored id stays unchanged.
            lock (s_lockLicense)
            {
                if (!string.IsNullOrEmpty(_deploymentId) && !LicenseChecker.IsDeployable(_deploymentId))
                {
                    throw new ArgumentException(Strings.Get(32064));
                }
                s_strLicenseDeployment = _deploymentId;
                s_forceHasRuntimeLicense = true;
            }
        }

        #region operation

        /// <summary>
        /// _record calls this on the dispatcher thread through CapturingVars. It returns false,
        /// with both fields null, when no device is selected or any DirectSound call throws. With
        /// the defaults, stereo 16-bit at 44100 Hz gives a block align of 2*16/8 = 4 bytes, 4*44100
        /// = 176400 bytes per second, and a 352800-byte buffer.
        /// </summary>
        internal bool _Initialize()
        {
            // Clearing the fields first means a failed attempt never leaves older objects
            // referenced; _record disposes them through _close beforehand.
            this.captureBuffer = null;
            this.capture = null;

            if (m_oSelectedDevice == null)
            {
                return false;
            }

            //Create class for audio capturing
            try
            {
                DirectSoundCapture capture = new DirectSoundCapture(this.m_oSelectedDevice.DriverGuid);

                int _channel = this.m_bStereo ? 2 : 1;
                int _BlockAlign = _channel * this.m_iBitsPerChannel / 8; // note that BytesPerBlock is in _bytes_
                int _nAvgBytesPerSec = _BlockAlign * this.m_iSampleRateHz;
                var fmt = WaveFormat.CreateCustomFormat(WaveFormatEncoding.Pcm, this.m_iSampleRateHz, _channel, _nAvgBytesPerSec, _BlockAlign, this.m_iBitsPerChannel);

                CaptureBufferDescription oDesc = new CaptureBufferDescription();
                oDesc.BufferBytes = fmt.AverageBytesPerSecond * 2; // 2 second buffer
                oDesc.Format = fmt;
                CaptureBuffer captureBuffer = new CaptureBuffer(capture, oDesc);

                this.captureBuffer = captureBuffer;
                this.capture = capture;
            }
            catch
            {
                this.captureBuffer = null;
                this.capture = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts at most one recording thread; _record clears m_oThread when it ends, so a call
        /// made while recording does nothing.
        /// </summary>
        internal void _start()
        {
            if (m_oThread == null)
            {
                m_oThread = new Thread(_record);
                m_oThread.Name = Strings.Get(32047);
                m_oThread.Start();
            }
        }

        private void _record()
        {
            var ao_vars = new CapturingVars();
            ao_vars.m_rt = this;
            if (Started != null)
            {
                Started(new StartedEventArgs(m_iSampleRateHz, m_iBitsPerChannel, m_bStereo ? 2 : 1));
            }
            // Disposes any objects left from a previous run before the dispatcher creates new
            // ones.
            _close();
            ao_vars.m_bInitialized = false;
            // Invoke blocks until _tryInit has run on the UI thread, so m_bInitialized is final
            // when it is checked next.
            this.Dispatcher.Invoke(new ElvaRo.WPF.SignalProcessing.Action(ao_vars._tryInit), new object[] { });

            if (ao_vars.m_bInitialized)
            {
                int _nCurrentPos = 0;
                int _nBytesRead = 0;
                bool _bNewData = false;
                object _lock = m_oAudioThread.m_sync;

                m_oAudioThread.DataGenerated -= this.Notify_DataGenerated;
                m_oAudioThread.DataGenerated += new DataGeneratedEventHandler(this.Notify_DataGenerated);

                // Sizes the worker's sample array to the whole capture buffer in shorts and starts
                // the worker's thread. If a previous worker thread has not exited yet, this
                // returns false, m_bWaveReadStop stays true and the loop below is skipped.
                if (!m_oAudioThread._runAudioWorker(this.captureBuffer.Capabilities.BufferBytes)) //allocate samples
                {
                    m_bWaveReadStop = true;
                }
                else
                {
                    m_bWaveReadStop = false;
                    this.captureBuffer.Start(true); //loop
                }

                // The factor is pushed to the worker only when m_iVolume differs from the value
                // last seen; for example, 50 gives a factor of 0.5, so a sample of 1000 becomes
                // 500.
                int curr_m_iVolume = this.m_iVolume;

                while (!m_bWaveReadStop)
                {
                    int _nCurrentCapturePos = this.captureBuffer.CurrentRealPosition;

                    // Positions are byte offsets in the circular buffer, and halving the distance
                    // turns it into a count of 16-bit samples. On a wrap in the 352800-byte buffer
                    // from 352000 to 800, the count is (352800 - 352000 + 800) / 2 = 800.
                    if (_nCurrentCapturePos < _nCurrentPos)//wrap around
                    {
                        _nBytesRead = (this.captureBuffer.Capabilities.BufferBytes - _nCurrentPos + _nCurrentCapturePos) / 2;
                        _bNewData = true;
                    }
                    else if (_nCurrentCapturePos > _nCurrentPos)
                    {
                        _nBytesRead = (_nCurrentCapturePos - _nCurrentPos) / 2;
                        _bNewData = true;
                    }

                    if (this.m_iVolume != curr_m_iVolume)
                    {
                        curr_m_iVolume = this.m_iVolume;
                        m_oAudioThread.m_fFactor = this.m_iVolume / 100.0f;
                    }

                    if (_bNewData)
                    {
                        lock (_lock)
                        {
                            // Appends _nBytesRead shorts after the samples the worker has not yet
                            // consumed; holding the worker's lock keeps it from converting or
                            // resetting m_nDataCounter mid-copy.
                            this.captureBuffer.Read<short>(m_oAudioThread.m_data, m_oAudioThread.m_nDataCounter, _nBytesRead, _nCurrentPos, LockFlags.None);
                            m_oAudioThread.m_nDataCounter += _nBytesRead;
                        }
                        _bNewData = false;
                    }
                    // The position advances even when nothing was read, so an unchanged capture
                    // position on the next pass means no new data.
                    _nCurrentPos = _nCurrentCapturePos;

                    Thread.Sleep(10);
                }

                // Capture stops and this instance unsubscribes before the worker is flagged to
                // stop, so blocks the worker still produces are no longer forwarded.
                this.captureBuffer.Stop();

                m_oAudioThread.DataGenerated -= this.Notify_DataGenerated;
                m_oAudioThread._runAudioWorker();

            }
            // m_oThread is cleared before Stopped is raised, which lets a Stopped handler call
            // _start again.
            _close();
            m_oThread = null;
            if (Stopped != null)
            {
                Stopped();
            }
        }

        /// <summary>
        /// Each object is disposed in its own try block, so a failure on the buffer still lets the
        /// capture device be released; both fields end up null either way.
        /// </summary>
        private void _close()
        { 
            try
            {
                if (this.captureBuffer != null)
                {
                    this.captureBuffer.Stop();
                    this.captureBuffer.Dispose();
                    this.captureBuffer = null;
                }
            }
            catch
            {
                this.captureBuffer = null;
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
    }
}

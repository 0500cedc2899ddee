using ElvaRo.Licensing;
using SharpDX;
using SharpDX.DirectSound;
using SharpDX.Multimedia;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Audio Output M class that is responsible for all audio playback through the means of the DirectSound device.
    /// From the DirectSound library it depends for sound reproduction.
    /// </summary>
    internal sealed class AudioOutputM : FrameworkElement, IWeakEventListener
    {
        #region Constants

        /// <summary>
        /// Number of seconds of playback to allocate.
        /// </summary>
        private const int BufferLengthInSeconds = 2;
        /// <summary>
        /// The default value of the propery.
        /// </summary>
        internal const int DefaultBalance = 0;
        /// <summary>
        /// The default value of the property.
        /// </summary>
        internal const int DefaultBitsPerSample = 16;
        /// <summary>
        /// The default value of the property.
        /// </summary>
        internal const bool DefaultIsOutputEnabled = false;
        /// <summary>
        /// The default value of the property.
        /// </summary>
        internal const bool DefaultIsStereo = true;
        /// <summary>
        /// The default value of the propery.
        /// </summary>
        internal const PlaybackDeviceInfo DefaultPlaybackDevice = null;
        /// <summary>
        /// The default value of the property.
        /// </summary>
        internal const int DefaultSamplesPerSecond = 44100;
        /// <summary>
        /// The default value of the propery.
        /// </summary>
        internal const int DefaultVolume = 100;
        /// <summary>
        /// Feature number for LanneRen SignalProcessing licensing.
        /// </summary>
        internal const int FeatureNumberSignalTools = 14;
        #endregion

        #region Events

        /// <summary>
        /// Occurs when audio playback is started.
        /// </summary>
        internal event StartedEventHandler Started;
        /// <summary>
        /// Occurs when audio playback is stopped.
        /// </summary>
        internal event StoppedEventHandler Stopped;

        #endregion

        #region Private fields

        /// <summary>
        /// Is DirectX initialized.
        /// </summary>
        private static readonly bool IsDirectXInitialized = DirectXInit.InitDirectX(
            out string _,
            DirectXInit.DxVersion.None);
        /// <summary>
        /// Lock object used to set the DeploymentKey in thread-safe manner.
        /// </summary>
        private static readonly object SetDeploymentKeyLock = new object();

        /// <summary>
        /// DirectSound data buffer.
        /// </summary>
        [NonSerialized]
        private short[] m_arrAddSamplesBufferInt16 = null;
        /// <summary>
        /// DirectSound data buffer.
        /// </summary>
        [NonSerialized]
        private byte[] m_arrAddSamplesBufferByte = null;
        /// <summary>
        /// DirectSound device object.
        /// </summary>
        [NonSerialized]
        private DirectSound m_directSound = null;
        /// <summary>
        /// Thread for audio playback.
        /// </summary>
        [NonSerialized]
        private Thread m_fillBufferThread = null;
        /// <summary>
        /// Number of samples that are in buffer to be played.
        /// </summary>
        [NonSerialized]
        private int m_iAddSamplesBufferCount = 0;
        /// <summary>
        /// Highest possible value of the sample.
        /// </summary>
        [NonSerialized]
        private int m_iSampleMaxValue = 0;
        /// <summary>
        /// Lowest possible value of the sample.
        /// </summary>
        [NonSerialized]
        private int m_iSampleMinValue = 0;
        /// <summary>
        /// Size of the sample in bytes.
        /// </summary>
        [NonSerialized]
        private int m_iSizeOfSample = 0;
        /// <summary>
        /// Object that is being locked during play of the sounds.
        /// </summary>
        [NonSerialized]
        private object m_lockObject = new object();
        /// <summary>
        /// DirectSound secondary sound buffer. Audio is written in this buffer.
        /// </summary>
        [NonSerialized]
        private SecondarySoundBuffer m_secondaryBuffer = null;

        /// <summary>
        /// A local cache of the AlfErrorLevel, updated whenever a WeakEvent is received.
        /// </summary>
        [NonSerialized]
        private volatile int m_iAlfErrorLevel = int.MinValue;

        /// <summary>
        /// Lock object that is used to synchronize the AlfErrorLevel.
        /// </summary>
        [NonSerialized]
        private object m_alfErrorLevelLock = new object();
        #endregion
        #region Private and internal fields

        /// <summary>
        /// Deployment key used when the license is in a deployment context.
        /// </summary>
        internal static string DeploymentKey = string.Empty;
        /// <summary>
        /// Indicator whether the deployment key has been changed since the last license check.
        /// </summary>
        internal static bool HasDeploymentKeyChanged = false;

        /// <summary>
        /// Indicator how many bits in each sample should be played.
        /// </summary>
        internal int m_iBitsPerSample = DefaultBitsPerSample;
        /// <summary>
        /// Specifies whether the output is enabled or not.
        /// </summary>
        internal bool m_bIsOutputEnabled = DefaultIsOutputEnabled;
        /// <summary>
        /// Indicator whether the audio stream is stereo (True) or mono (False).
        /// </summary>
        internal bool m_bIsStereo = DefaultIsStereo;
        /// <summary>
        /// Playback device used for the audio output.
        /// </summary>
        internal PlaybackDeviceInfo m_playbackDevice = DefaultPlaybackDevice;
        /// <summary>
        /// Balance value between left and right channel for user/public API.
        /// </summary>
        internal int m_iPan = DefaultBalance;
        /// <summary>
        /// Balance value between left and right channel for DirectSound.
        /// </summary>
        internal int m_iPanDirectSound = ConvertBalance(DefaultBalance);
        /// <summary>
        /// Number of samples that are played per second with this AudioOutputM object.
        /// </summary>
        internal int m_iSamplesPerSecond = DefaultSamplesPerSecond;
        /// <summary>
        /// Volume level value.
        /// </summary>
        internal int m_iVolume = DefaultVolume;
        /// <summary>
        /// Volume level value for DirectSound.
        /// </summary>
        internal int m_iVolumeDirectSound = ConvertVolume(DefaultVolume);
        /// <summary>
        /// Flag used for caching the Licensing state.
        /// </summary>
        [NonSerialized]
        internal bool m_bLicenseOk = false;
        /// <summary>
        /// FeatureNumbers that are used when checking for the Licensing context.
        /// </summary>
        [NonSerialized]
        internal byte[] m_featureNumbers = StaticTools.CreateFeatureNumbersArray();
        /// <summary>
        /// Indicator whether the playback thread should stop or not.
        /// </summary>
        [NonSerialized]
        internal volatile bool m_bShouldThreadStop = true;

        #endregion

        #region Constructor and destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioOutputM"/> class.
        /// </summary>
        public AudioOutputM()
        {
            // Registering here lets ReceiveWeakEvent keep m_iAlfErrorLevel current, and
            // CheckLicense reads that value as its starting error level.
            CustomWeakEventManager.AddListener(this);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="AudioOutputM"/> class.
        /// </summary>
        ~AudioOutputM()
        {
            // Setting the stop flag lets a running playback thread leave its loop on its next
            // pass, then clean up DirectSound and raise Stopped. Clearing the events just before
            // means no handler is called for it.
            CustomWeakEventManager.RemoveListener(this);

            Started = null;
            Stopped = null;

            m_bShouldThreadStop = true;
        }

        #endregion

        #region Interface implementations

        /// <summary>
        /// Implementation of the IWeakEventListener.ReceiveWeakEvent.
        /// </summary>
        /// <param name="managerType">Event manager type</param>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="e">Event arguments</param>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // The sender is expected to always pass CustomDataEventArgs, and only Data1 is kept.
            // The lock makes this write take turns with the one in CheckLicense.
            CustomDataEventArgs eA = e as CustomDataEventArgs;
            lock (m_alfErrorLevelLock)
            {
                m_iAlfErrorLevel = eA.Data1;
            }
            return true;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Adds sets of sample values that should be played by this AudioOutputM object. 
        /// </summary>
        /// <param name="samples">Samples to be played.</param>
        /// <param name="obj">Caller object.</param>
        internal void AddSamples(double[][] samples, object obj)
        {
            object temp = obj;

            // Null or empty input returns before the license check, so it never triggers a
            // validation.
            if (samples == null || samples.Length == 0)
            {
                    return;
            }

            int errorLevel;
            // The license check runs even when output is disabled, so the cached state is ready
            // before playback starts.
            CheckLicense(temp, out errorLevel);

            // When the license fails, the input is swapped for zero-filled arrays of the same
            // shape. Playback then runs as usual but is silent. A zero at the feature index also
            // counts as a failure. CreateFeatureNumbersArray never puts a zero there, so only
            // LicenseChecker.Validate can write one.
            if (!m_bLicenseOk || errorLevel > 0 || m_featureNumbers[FeatureNumberSignalTools] == (byte)0)
            {
                int channelCount = samples.Length;
                int sampleCount = samples[0].Length;
                samples = new double[channelCount][];
                for (int iChannel = 0; iChannel < channelCount; iChannel++)
                {
                    samples[iChannel] = new double[sampleCount];
                }
            }

            // Disabled output drops the data without touching the queue or the thread.
            if (!m_bIsOutputEnabled)
            {
                return;
            }

            lock (m_lockObject)
            {
                // While the stop flag is set, nothing is queued and any leftover count is
                // discarded, so a restart never plays stale values.
                if (m_bShouldThreadStop)
                {
                    m_iAddSamplesBufferCount = 0;
                    return;
                }

                if (m_fillBufferThread == null)
                {
                    // Any buffer or device left from an earlier run is released before a new one
                    // is created.
                    DirectSoundCleanUp();

                    // initialize DirectSound on the main thread
                    bool bOk = true;
                    // This runs synchronously on the UI thread because initialization reads
                    // Application.Current.MainWindow. The calling thread waits here while it still
                    // holds m_lockObject.
                    Dispatcher.Invoke(() => { bOk = DirectSoundInitialize(); }); //[Dispatcher] for thread access.
                    // If initialization fails, the stop flag stays set, and every later call
                    // returns at the stop-flag check above.
                    m_bShouldThreadStop = !bOk;

                    // The thread is started even after a failure. It then skips both loops, cleans
                    // up, clears m_fillBufferThread and raises Started and Stopped.
                    m_fillBufferThread = new Thread(ThreadLoop);
                    m_fillBufferThread.Name = "Audio Playback Thread";
                    m_fillBufferThread.Start(); // run thread loop

                    if (m_bShouldThreadStop)
                    {
                        return;
                    }
                }

                // The sample count comes from channel 0. In stereo mode, samples[1] must be at
                // least that long.
                int sampleCount = samples[0].Length;
                double sampleValue = 0.0;
                // New values are appended after those already queued. In stereo they are
                // interleaved left, right per frame.
                int i = m_iAddSamplesBufferCount;
                if (m_iBitsPerSample == 8)
                {
                    for (int iSample = 0; iSample < sampleCount; iSample++)
                    {
                        sampleValue = samples[0][iSample];
                        // Out-of-range values are clamped to the limits set for the current bit
                        // depth. In 8-bit mode the range is 0 to 255, so any negative input
                        // becomes 0.
                        if (sampleValue > m_iSampleMaxValue)
                        {
                            m_arrAddSamplesBufferByte[i] = (byte)m_iSampleMaxValue;
                        }
                        else if (sampleValue < m_iSampleMinValue)
                        {
                            m_arrAddSamplesBufferByte[i] = (byte)m_iSampleMinValue;
                        }
                        else
                        {
                            // write sample to left channel
                            if (sampleValue > 0)
                            {
                                // The cast truncates toward zero, so adding or subtracting 0.5
                                // rounds half away from zero. For example, 2.5 gives 3 and -2.5
                                // gives -3.
                                m_arrAddSamplesBufferByte[i] = (byte)(sampleValue + 0.5);
                            }
                            else
                            {
                                m_arrAddSamplesBufferByte[i] = (byte)(sampleValue - 0.5);
                            }
                        }
                        i++;

                        if (m_bIsStereo)
                        {
                            sampleValue = samples[1][iSample];
                            if (sampleValue > m_iSampleMaxValue)
                            {
                                m_arrAddSamplesBufferByte[i] = (byte)m_iSampleMaxValue;
                            }
                            else if (sampleValue < m_iSampleMinValue)
                            {
                                m_arrAddSamplesBufferByte[i] = (byte)m_iSampleMinValue;
                            }
                            else
                            {
                                // write sample to right channel
                                if (sampleValue > 0)
                                {
                                    m_arrAddSamplesBufferByte[i] = (byte)(sampleValue + 0.5);
                                }
                                else
                                {
                                    m_arrAddSamplesBufferByte[i] = (byte)(sampleValue - 0.5);
                                }
                            }
                            i++;
                        }
                    }
                }
                else
                {
                    for (int iSample = 0; iSample < sampleCount; iSample++)
                    {
                        sampleValue = samples[0][iSample];
                        if (sampleValue > m_iSampleMaxValue)
                        {
                            m_arrAddSamplesBufferInt16[i] = (short)m_iSampleMaxValue;
                        }
                        else if (sampleValue < m_iSampleMinValue)
                        {
                            m_arrAddSamplesBufferInt16[i] = (short)m_iSampleMinValue;
                        }
                        else
                        {
                            // write sample to left channel
                            if (sampleValue > 0)
                            {
                                // Same rounding as the 8-bit branch, into the signed range -32768
                                // to 32767.
                                m_arrAddSamplesBufferInt16[i] = (short)(sampleValue + 0.5);
                            }
                            else
                            {
                                m_arrAddSamplesBufferInt16[i] = (short)(sampleValue - 0.5);
                            }
                        }
                        i++;

                        if (m_bIsStereo)
                        {
                            sampleValue = samples[1][iSample];
                            if (sampleValue > m_iSampleMaxValue)
                            {
                                m_arrAddSamplesBufferInt16[i] = (short)m_iSampleMaxValue;
                            }
                            else if (sampleValue < m_iSampleMinValue)
                            {
                                m_arrAddSamplesBufferInt16[i] = (short)m_iSampleMinValue;
                            }
                            else
                            {
                                // write sample to right channel
                                if (sampleValue > 0)
                                {
                                    m_arrAddSamplesBufferInt16[i] = (short)(sampleValue + 0.5);
                                }
                                else
                                {
                                    m_arrAddSamplesBufferInt16[i] = (short)(sampleValue - 0.5);
                                }
                            }
                            i++;
                        }
                    }
                }

                // The count is in single values, not frames. A stereo frame adds 2.
                if (m_bIsStereo)
                {
                    m_iAddSamplesBufferCount += (sampleCount * 2);
                }
                else
                {
                    m_iAddSamplesBufferCount += sampleCount;
                }
            }
        }

        /// <summary>
        /// Checks whether the DirectSound is initialized and playback can be done.
        /// </summary>
        /// <returns></returns>
        private bool DirectSoundInitialize()
        {
            // Everything is reset first, so a device-less return leaves no buffers. AddSamples
            // then stays stopped.
            m_arrAddSamplesBufferByte = null;
            m_arrAddSamplesBufferInt16 = null;
            m_directSound = null;
            m_iAddSamplesBufferCount = 0;
            m_secondaryBuffer = null;

            if (m_playbackDevice == null)
            {
                return false;
            }

            if (m_iBitsPerSample == 8)
            {
                m_iSampleMaxValue = 255;
                m_iSampleMinValue = 0;
                m_iSizeOfSample = 1;
            }
            else
            {
                // Any bit depth other than 8 is forced to 16, so only 8-bit and 16-bit PCM are
                // ever produced.
                m_iBitsPerSample = DefaultBitsPerSample;
                m_iSampleMaxValue = 32767;
                m_iSampleMinValue = -32768;
                m_iSizeOfSample = 2;
            }

            try
            {
                // Get current window handle.
                IntPtr hWnd = new WindowInteropHelper(Application.Current.MainWindow).Handle;

                DirectSound directSound = new DirectSound(m_playbackDevice.DriverGuid);
                directSound.SetCooperativeLevel(hWnd, CooperativeLevel.Priority); // same priority as Windows

                int nChannels = (m_bIsStereo) ? 2 : 1;
                // For example, 44100 Hz stereo at 16 bits gives 176400 bytes per second and a
                // block align of 4.
                int nAvgBytesPerSec = nChannels * m_iBitsPerSample * m_iSamplesPerSecond / 8;
                int nBlockAlign = nChannels * m_iBitsPerSample / 8;

                WaveFormat wav = WaveFormat.CreateCustomFormat(
                    WaveFormatEncoding.Pcm,
                    m_iSamplesPerSecond,
                    nChannels,
                    nAvgBytesPerSec,
                    nBlockAlign,
                    m_iBitsPerSample);

                SoundBufferDescription desc = new SoundBufferDescription();
                desc.Format = wav;
                desc.Flags =
                    BufferFlags.ControlVolume |
                    BufferFlags.ControlPan |
                    BufferFlags.GlobalFocus;
                // Two seconds of audio. For 44100 Hz 16-bit stereo, that is 352800 bytes.
                desc.BufferBytes = wav.AverageBytesPerSecond * BufferLengthInSeconds;

                if (m_iBitsPerSample == 8)
                {
                    // The staging arrays hold twice the secondary buffer's capacity counted in
                    // values. That is 2 x BufferBytes bytes for 8-bit, and BufferBytes shorts for
                    // 16-bit.
                    m_arrAddSamplesBufferByte = new byte[desc.BufferBytes * 2];
                    m_arrAddSamplesBufferInt16 = null;
                }
                else
                {
                    m_arrAddSamplesBufferByte = null;
                    m_arrAddSamplesBufferInt16 = new short[desc.BufferBytes];
                }

                // The fields are assigned only once creation has worked, except that a failure in
                // the buffer constructor or the zero write still reaches the catch, which clears
                // them.
                m_directSound = directSound;
                m_secondaryBuffer = new SecondarySoundBuffer(directSound, desc);

                byte[] zeroArray = new byte[desc.BufferBytes];
                // The looping buffer starts filled with zero bytes before Play is called.
                m_secondaryBuffer.Write(zeroArray, 0, LockFlags.None);
            }
            catch
            {
                // On any failure the object returns to its uninitialized state, and false keeps
                // the thread stopped.
                m_arrAddSamplesBufferByte = null;
                m_arrAddSamplesBufferInt16 = null;

                m_directSound = null;

                m_secondaryBuffer = null;
                m_iSampleMaxValue = 0;
                m_iSampleMinValue = 0;
                m_iSizeOfSample = 0;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the validity of the licensing agreement.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="errorLevel">The license error level.</param>
        /// <returns>True if the license is valid.</returns>
        internal bool CheckLicense(object obj, out int errorLevel)
        {
            // The cached value is returned when no revalidation is needed. It is overwritten only
            // if validation runs and succeeds.
            errorLevel = m_iAlfErrorLevel;
            // Validation runs only until it has once succeeded, or after SetDeploymentKey marks
            // the key as changed.
            if (!m_bLicenseOk || HasDeploymentKeyChanged)
            {
                bool inDesigner = System.ComponentModel.LicenseManager.UsageMode == LicenseUsageMode.Designtime;

                CustomLicense license = null;
                try
                {
                    string dataResourceName = StaticTools.AssemblySimpleName + ".Resources.DoNotRemove.plh";
                    byte[] data;
                    Stream dataStream = Assembly.GetExecutingAssembly().
                        GetManifestResourceStream(dataResourceName);
                    using (dataStream)
                    {
                        using (BinaryReader dataReader = new BinaryReader(dataStream))
                        {
                            // The whole embedded resource is read into memory and passed to the
                            // validator.
                            data = dataReader.ReadBytes((int)(dataReader.BaseStream.Length));
                        }
                    }

                    DateTime dataFrom;
                    // m_featureNumbers is passed by ref and may be replaced by the validator.
                    // AddSamples reads it afterwards.
                    license = LicenseChecker.Validate(
                        obj.GetType(),
                        new LicenseInstance(obj, DeploymentKey, inDesigner),
                        data,
                        out errorLevel,
                        out dataFrom,
                        ref m_featureNumbers,
                        null,
                        false);
                    lock (m_alfErrorLevelLock)
                    {
                        m_iAlfErrorLevel = errorLevel;
                    }
                }
                catch { }

                // The change flag is cleared even after a failure, but m_bLicenseOk then stays
                // false, so the next call validates again anyway.
                HasDeploymentKeyChanged = false;
                m_bLicenseOk = license != null;
            }

            return m_bLicenseOk;
        }

        /// <summary>
        /// This is audio playback process.
        /// </summary>
        private void ThreadLoop()
        {
            // fire execution started event
            if (Started != null)
            {
                // Started is raised directly on the playback thread, not on the UI thread.
                Started(new StartedEventArgs(m_iSamplesPerSecond, m_iBitsPerSample, m_bIsStereo ? 2 : 1));
            }

            int iDataBufferLength = 0;
            int iWriteLocation = 0;
            int length = 0;
            Array data = null;
            int iVolumeImmediate = 0;
            int iPanImmediate = 0;

            if (!m_bShouldThreadStop)
            {
                // One chunk is a tenth of the buffer, counted in values. For the 352800-byte
                // example, that is 17640 shorts, or 0.1 s.
                iDataBufferLength = (m_secondaryBuffer.Capabilities.BufferBytes / 10) / m_iSizeOfSample;
                iWriteLocation = 0;
                length = 0;
                if (m_iBitsPerSample == 8) 
                {
                    data = new byte[iDataBufferLength * 2];
                }
                else
                {
                    data = new short[iDataBufferLength * 2];
                }
            }

            // Priming: playback does not start until at least one chunk has been queued, so it
            // starts with data ahead of the play cursor.
            while (!m_bShouldThreadStop)
            {
                if (m_iAddSamplesBufferCount >= iDataBufferLength)
                {
                    break;
                }
                Thread.Sleep(1);
            }

            if (!m_bShouldThreadStop)
            {
                // The queue is copied and emptied under the lock, so AddSamples can keep appending
                // while DirectSound is written.
                lock (m_lockObject)
                {
                    if (m_iBitsPerSample == 8)
                    {
                        if (data.Length < m_iAddSamplesBufferCount)
                        {
                            data = new byte[m_iAddSamplesBufferCount];
                        }
                        Array.Copy(m_arrAddSamplesBufferByte, data, m_iAddSamplesBufferCount);
                    }
                    else
                    {
                        if (data.Length < m_iAddSamplesBufferCount)
                        {
                            data = new short[m_iAddSamplesBufferCount];
                        }
                        Array.Copy(m_arrAddSamplesBufferInt16, data, m_iAddSamplesBufferCount);
                    }
                    length = m_iAddSamplesBufferCount;
                    m_iAddSamplesBufferCount = 0;
                }

                if (m_iBitsPerSample == 8)
                {
                    // The first block goes at offset 0, before playback begins, so it needs no
                    // Lock.
                    m_secondaryBuffer.Write(data as byte[], 0, length, iWriteLocation, LockFlags.None);
                }
                else
                {
                    m_secondaryBuffer.Write(data as short[], 0, length, iWriteLocation, LockFlags.None);
                }

                // The write position is in bytes and wraps at the buffer size.
                iWriteLocation = (length * m_iSizeOfSample) % m_secondaryBuffer.Capabilities.BufferBytes;
                // The buffer's current values are captured so the loop below applies volume and
                // pan only when they change.
                iVolumeImmediate = m_secondaryBuffer.Volume;
                iPanImmediate = m_secondaryBuffer.Pan;
                m_secondaryBuffer.Play(0, PlayFlags.Looping);
            }

            while (!m_bShouldThreadStop)
            {
                // After priming, data is flushed as soon as half a chunk is queued. In the
                // example, that is 8820 values.
                if (m_iAddSamplesBufferCount >= (iDataBufferLength * 0.5))
                {
                    lock (m_lockObject)
                    {
                        if (m_iBitsPerSample == 8)
                        {
                            if (data.Length < m_iAddSamplesBufferCount)
                            {
                                data = new byte[m_iAddSamplesBufferCount];
                            }
                            Array.Copy(m_arrAddSamplesBufferByte, data, m_iAddSamplesBufferCount);
                        }
                        else
                        {
                            if (data.Length < m_iAddSamplesBufferCount)
                            {
                                data = new short[m_iAddSamplesBufferCount];
                            }
                            Array.Copy(m_arrAddSamplesBufferInt16, data, m_iAddSamplesBufferCount);
                        }
                        length = m_iAddSamplesBufferCount;
                        m_iAddSamplesBufferCount = 0;
                    }

                    // Volume and pan changes from the public side take effect only on flushes, not
                    // while the loop is idle.
                    if (m_iPanDirectSound != iPanImmediate)
                    {
                        iPanImmediate = m_iPanDirectSound;
                        m_secondaryBuffer.Pan = iPanImmediate;
                    }

                    if (m_iVolumeDirectSound != iVolumeImmediate)
                    {
                        iVolumeImmediate = m_iVolumeDirectSound;
                        m_secondaryBuffer.Volume = iVolumeImmediate;
                    }

                    DataStream stream1 = null;
                    DataStream stream2 = null;
                    bool writeDataToBufferAllowed = true;
                    try
                    {
                        // When the locked region passes the end of the ring, DirectSound returns
                        // two parts. The returned stream is the part up to the end, and stream1 is
                        // the part that wraps to offset 0.
                        stream2 = m_secondaryBuffer.Lock(
                            iWriteLocation,
                            length * m_iSizeOfSample,
                            LockFlags.None,
                            out stream1);
                    }
                    catch (SharpDXException)
                    {
                        // https://msdn.microsoft.com/en-us/library/ee419029.aspx
                        // 10 - No sound driver is available for use.
                        // remarks #5 - The audio can also be interrupted by a missed tick - 
                        // an internal time interval where the kernel has suspended the playback thread's execution.
                        if ((m_secondaryBuffer.Status & (int)BufferStatus.BufferLost) == (int)BufferStatus.BufferLost)
                        {
                            // try restore buffer
                            try
                            {
                                m_secondaryBuffer.Restore();
                                stream2 = m_secondaryBuffer.Lock(
                                iWriteLocation,
                                length * m_iSizeOfSample,
                                LockFlags.None,
                                out stream1);
                            }
                            catch
                            {
                                // When writing is not allowed, the copied chunk is discarded and
                                // the write position is not advanced.
                                writeDataToBufferAllowed = false;
                            }
                        }
                        else
                        {
                            writeDataToBufferAllowed = false;
                        }
                    }
                    catch (Exception)
                    {
                        writeDataToBufferAllowed = false;
                    }

                    if (writeDataToBufferAllowed)
                    {
                        // write data to main buffer
                        if (stream1 == null)
                        {
                            if (m_iBitsPerSample == 8)
                            {
                                stream2.WriteRange(data as byte[], 0, length);
                            }
                            else
                            {
                                stream2.WriteRange(data as short[], 0, length);
                            }
                        }
                        else
                        {
                            // The split lengths come from the stream sizes, converted from bytes
                            // to values.
                            int prt2Len = (int)(stream2.Length / m_iSizeOfSample);
                            int prt1Len = (int)(stream1.Length / m_iSizeOfSample);

                            if (m_iBitsPerSample == 8)
                            {
                                stream2.WriteRange(data as byte[], 0, prt2Len);
                                stream1.WriteRange(data as byte[], prt2Len, prt1Len);
                            }
                            else
                            {
                                stream2.WriteRange(data as short[], 0, prt2Len);
                                stream1.WriteRange(data as short[], prt2Len, prt1Len);
                            }
                        }

                        // For example, in a 352800-byte buffer, writing 1600 bytes at 352000 moves
                        // the position to 800.
                        iWriteLocation = (iWriteLocation + (length * m_iSizeOfSample)) % m_secondaryBuffer.Capabilities.BufferBytes;
                        // release data
                        m_secondaryBuffer.Unlock(stream2, stream1);
                    }
                }

                Thread.Sleep(1);
            }

            // Cleanup runs on the playback thread. Clearing m_fillBufferThread lets the next
            // AddSamples build a new device and thread.
            DirectSoundCleanUp();
            m_fillBufferThread = null;

            // fire execution stopped event
            if (Stopped != null)
            {
                Stopped();
            }
        }

        /// <summary>
        /// Improved safety method for disposing of unmanaged DirectSound resources.
        /// </summary>
        private void DirectSoundCleanUp()
        {
            // Each resource is released in its own try, so a failure disposing the buffer still
            // lets the device be released. Both fields always end up null.
            try
            {
                if (m_secondaryBuffer != null)
                {
                    // The buffer is stopped and released before the device that created it.
                    m_secondaryBuffer.Stop();
                    m_secondaryBuffer.Dispose();
                    m_secondaryBuffer = null;
                }
            }
            catch
            {
                m_secondaryBuffer = null;
            }

            try
            {
                if (m_directSound != null)
                {
                    m_directSound.Dispose();
                    m_directSound = null;
                }
            }
            catch
            {
                m_directSound = null;
            }
        }

        #endregion

        #region Public static methods

        /// <summary>
        /// Sets the license deployment key that will be used if the license is set to be in a deployment context.
        /// </summary>
        /// <param name="deploymentKey">The deployment license key.</param> 
        /// <exception cref="ArgumentException">Only valid deployment license keys are accepted.</exception> 
        public static void SetDeploymentKey(string deploymentKey)
        {
            lock (SetDeploymentKeyLock)
            {
                // A null or empty key is accepted without checking and clears the deployment key.
                // A non-empty key must pass IsDeployable.
                if (!string.IsNullOrEmpty(deploymentKey))
                {
                    if (!LicenseChecker.IsDeployable(deploymentKey))
                    {
                        throw new ArgumentException("Only valid deployment license keys are accepted.");
                    }
                }

                DeploymentKey = deploymentKey;
                // All instances share this flag, so each one's next CheckLicense revalidates with
                // the new key.
                HasDeploymentKeyChanged = true;
            }
        }

        #endregion

        #region Internal static methods

        /// <summary>
        /// This method converts balance [-100-100] to [-10000-10000] DirectSound.
        /// </summary>
        /// <param name="value">Balance [-100-100].</param>
        /// <returns>Returns DirectSound balance.</returns>
        internal static int ConvertBalance(int value)
        {
            // Squaring keeps the sign and makes the curve steeper near the ends. For example, -50
            // gives -2500 and 100 gives 10000. Zero stays 0.
            int iResult = 0;

            if (value < 0)
            {
                iResult = -(value * value);
            }
            else if (value > 0)
            {
                iResult = (value * value);
            }

            return iResult;
        }

        /// <summary>
        /// This method converts volume [0-100] to [-10000-0] DirectSound.
        /// </summary>
        /// <param name="value">Volume [0-100].</param>
        /// <returns>Returns DirectSound volume.</returns>
        internal static int ConvertVolume(int value)
        {
            // Zero and negative input map to -10000, the quietest level.
            int iResult = -10000;

            if (value > 0)
            {
                // The result is in hundredths of a decibel. For example, 50 gives -602.06, minus
                // 0.5, truncated to -602. 100 gives 0, and 10 gives -2000.
                iResult = (int)((2000.0 * Math.Log10(value / 100.0)) - 0.5);
            }

            return iResult;
        }

        #endregion
    }
}

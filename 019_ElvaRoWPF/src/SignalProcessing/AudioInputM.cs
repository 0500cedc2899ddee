/*
 * Captures audio from a selected DirectSound recording device and forwards it through
 * DataGenerated as scaled two-channel double arrays. StartMe launches a capture thread, which
 * raises Started, builds the capture objects on the dispatcher thread, then polls the circular
 * capture buffer every 10 ms. Each poll appends new 16-bit values to an AudioInputDataBuffer,
 * whose own worker converts and republishes them. Setting m_bShouldAudioInputStop ends the loop,
 * after which the buffer worker is asked to stop, the DirectSound objects are disposed and Stopped
 * is raised. License state is kept separately: CheckLicense caches a validation result,
 * SetDeploymentKey forces revalidation, and weak events update the stored error level.
 */
using ElvaRo.Licensing;
using SharpDX.DirectSound;
using SharpDX.Mathematics.Interop;
using SharpDX.Multimedia;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace ElvaRo.WPF.SignalProcessing
{
    internal sealed class AudioInputM : FrameworkElement, IWeakEventListener
    {
        internal const int DefaultBitPerSample = 16;

        internal const int DefaultSamplesPerSecond = 44100;

        internal const bool DefaultIsStereo = true;

        internal const RecordingDeviceInfo DefaultRecordingDevice = null;

        internal const bool DefaultThreadInvoking = false;

        internal const int DefaultVolume = 100;

        internal const int FeatureNumberSignalTools = 14;

        [NonSerialized]
        private CaptureBuffer m_captureBuffer = null;

        [NonSerialized]
        private AudioInputDataBuffer m_dataBuffer = null;

        [NonSerialized]
        private DirectSoundCapture m_directSoundCapture = null;

        [NonSerialized]
        private Thread m_thread = null;

        [NonSerialized]
        private object m_alfErrorLevelLock = new object();

        /// <summary>
        /// Last error level from a validation or a weak event; it is written under
        /// m_alfErrorLevelLock but read without that lock in CheckLicense.
        /// </summary>
        [NonSerialized]
        private volatile int m_iAlfErrorLevel = int.MinValue;

        internal bool m_bIsStereo = true;

        internal bool m_bThreadInvoking = false;

        internal int m_iBitsPerSample = DefaultBitPerSample;

        internal int m_iSamplesPerSecond = DefaultSamplesPerSecond;

        internal int m_iVolume = DefaultVolume;

        internal RecordingDeviceInfo m_recordingDevice = null;

        [NonSerialized]
        internal bool m_bIsLicenseOk = false;

        [NonSerialized]
        internal byte[] m_featureNumbers = StaticTools.CreateFeatureNumbersArray();

        [NonSerialized]
        internal bool m_bLicenseOk = false;

        /// <summary>
        /// Starts true and is set false just before the capture buffer starts; setting it true from
        /// any thread ends the capture loop within one 10 ms poll.
        /// </summary>
        [NonSerialized]
        internal volatile bool m_bShouldAudioInputStop = true;

        private static readonly object SetDeploymentKeyLock = new object();

        internal static string DeploymentKey = string.Empty;

        /// <summary>
        /// Set by SetDeploymentKey and cleared by the next CheckLicense that revalidates; because
        /// it is static, only the first instance that checks after a key change revalidates.
        /// </summary>
        internal static bool HasDeploymentKeyChanged = false;

        public class OnNewSamplesEventArgs
        {
            public double[][] SamplesLeftRight;

            public AudioInputM.OnNewSamplesStatus Status;

            public OnNewSamplesEventArgs(double[][] samplesLeftRight, AudioInputM.OnNewSamplesStatus status)
            {
                SamplesLeftRight = samplesLeftRight;
                Status = status;
            }
        }

        public delegate void OnNewSamplesEventHandler(AudioInputM.OnNewSamplesEventArgs args);

        public enum OnNewSamplesStatus
        {
            Ok,
            UnknownError
        }

        internal event DataGeneratedEventHandler DataGenerated;

        internal event StartedEventHandler Started;

        internal event StoppedEventHandler Stopped;

        public AudioInputM()
        {
            CustomWeakEventManager.AddListener(this);
            m_dataBuffer = new AudioInputDataBuffer();
            DataGenerated = null;
            Started = null;
            Stopped = null;
        }

        /// <summary>
        /// Unregisters from the weak event manager and sets the stop flag so that a capture loop
        /// still running ends.
        /// </summary>
        ~AudioInputM()
        {
            CustomWeakEventManager.RemoveListener(this);
            DataGenerated = null;
            Started = null;
            Stopped = null;
            m_bShouldAudioInputStop = true;
        }

        /// <summary>
        /// Copies the event's Data1 into the stored error level and reports the event as handled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            CustomDataEventArgs customDataEventArgs = e as CustomDataEventArgs;
            lock (m_alfErrorLevelLock)
            {
                m_iAlfErrorLevel = customDataEventArgs.Data1;
            }
            return true;
        }

        /// <summary>
        /// Runs on the buffer worker's thread, not the UI thread, and passes each batch on
        /// unchanged.
        /// </summary>
        private void m_dataBuffer_DataGenerated(DataGeneratedEventArgs args)
        {
            if (this.DataGenerated != null)
            {
                this.DataGenerated(args);
            }
        }

        /// <summary>
        /// Validates only when no success is cached or the deployment key has changed; otherwise it
        /// returns the cached result with errorLevel set to the stored level. The license data is
        /// an embedded resource, read in full and handed to LicenseChecker.Validate with the
        /// current key and a flag saying whether the call happens at design time. Any exception
        /// leaves customLicense null, so the result becomes false. The key-changed flag is cleared
        /// whether validation succeeded or not.
        /// </summary>
        internal bool CheckLicense(object obj, out int errorLevel)
        {
            errorLevel = m_iAlfErrorLevel;
            if (!m_bLicenseOk || HasDeploymentKeyChanged)
            {
                bool deploymentTime = System.ComponentModel.LicenseManager.UsageMode == LicenseUsageMode.Designtime;
                CustomLicense customLicense = null;
                try
                {
                    string str = StaticTools.AssemblySimpleName + ".Resources.DoNotRemove.plh";
                    byte[] array;
                    using (Stream manifestResourceStream = Assembly.GetAssembly(GetType()).GetManifestResourceStream(str))
                    {
                        using (BinaryReader binaryReader = new BinaryReader(manifestResourceStream))
                        {
                            array = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
                        }
                    }
                    customLicense = LicenseChecker.Validate(obj.GetType(), new LicenseInstance(obj, DeploymentKey, deploymentTime), array, out errorLevel, out DateTime _, ref m_featureNumbers, null, false);
                    lock (m_alfErrorLevelLock)
                    {
                        m_iAlfErrorLevel = errorLevel;
                    }
                }
                catch
                {
                }
                HasDeploymentKeyChanged = false;
                m_bLicenseOk = customLicense != null;
            }
            return m_bLicenseOk;
        }

        /// <summary>
        /// Builds a PCM capture buffer holding two seconds of audio in the configured format. With
        /// the defaults (16 bits, stereo, 44100 Hz): blockAlign = 2 * 16 / 8 = 4 bytes, average = 4
        /// * 44100 = 176400 bytes per second, buffer = 352800 bytes. Returns false with both fields
        /// null when no device is set or any DirectSound call throws.
        /// </summary>
        private bool DirectSoundInitialize()
        {
            m_captureBuffer = null;
            m_directSoundCapture = null;
            if (m_recordingDevice == null)
            {
                return false;
            }
            try
            {
                DirectSoundCapture directSoundCapture = new DirectSoundCapture(m_recordingDevice.DriverGuid);
                int channelCount = m_bIsStereo ? 2 : 1;
                int blockAlign = channelCount * m_iBitsPerSample / 8;
                int averageBytesPerSecond = blockAlign * m_iSamplesPerSecond;
                WaveFormat waveFormat = WaveFormat.CreateCustomFormat(WaveFormatEncoding.Pcm, m_iSamplesPerSecond, channelCount, averageBytesPerSecond, blockAlign, m_iBitsPerSample);
                CaptureBufferDescription description = new CaptureBufferDescription
                {
                    BufferBytes = waveFormat.AverageBytesPerSecond * 2,
                    Format = waveFormat
                };
                CaptureBuffer captureBuffer = new CaptureBuffer(directSoundCapture, description);
                m_captureBuffer = captureBuffer;
                m_directSoundCapture = directSoundCapture;
            }
            catch
            {
                m_captureBuffer = null;
                m_directSoundCapture = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Does nothing while a capture thread exists; the thread clears m_thread itself when it
        /// finishes.
        /// </summary>
        internal void StartMe()
        {
            if (m_thread == null)
            {
                m_thread = new Thread(ThreadLoop);
                m_thread.Name = "Audio Input Thread";
                m_thread.Start();
            }
        }

        /// <summary>
        /// Started is raised before initialization and Stopped after cleanup, so both fire even
        /// when the device cannot be opened.
        /// </summary>
        private void ThreadLoop()
        {
            if (this.Started != null)
            {
                this.Started(new StartedEventArgs(m_iSamplesPerSecond, m_iBitsPerSample, m_bIsStereo ? 2 : 1));
            }
            DirectSoundCleanUp();
            bool bOk = false;
            // Blocks the capture thread until the dispatcher thread has created the DirectSound
            // objects.
            base.Dispatcher.Invoke(delegate
            {
                bOk = DirectSoundInitialize();
            });
            if (bOk)
            {
                int prevPos = 0;
                int newValueCount = 0;
                bool hasNewValues = false;
                object lockObject = m_dataBuffer.m_lockObject;
                // Subscribed for the run only; removed again at its end.
                m_dataBuffer.DataGenerated += m_dataBuffer_DataGenerated;
                // The data buffer gets one short per 16-bit value the capture ring holds. If its
                // worker from a previous run has not yet exited, Start fails, the stop flag stays
                // set and the loop below is skipped.
                if (!m_dataBuffer.Start(m_captureBuffer.Capabilities.BufferBytes))
                {
                    m_bShouldAudioInputStop = true;
                }
                else
                {
                    m_bShouldAudioInputStop = false;
                    m_captureBuffer.Start(true);
                }
                int currentVolume = m_iVolume;
                while (!m_bShouldAudioInputStop)
                {
                    int currentRealPosition = m_captureBuffer.CurrentRealPosition;
                    // The write position has wrapped past the end of the ring. For a 352800-byte
                    // ring with prevPos 352000 and position 800: 352800 - 352000 + 800 = 1600
                    // bytes, which is 800 values.
                    if (currentRealPosition < prevPos)
                    {
                        int wrappedByteCount = m_captureBuffer.Capabilities.BufferBytes - prevPos + currentRealPosition;
                        newValueCount = wrappedByteCount / 2;
                        hasNewValues = true;
                    }
                    else if (currentRealPosition > prevPos)
                    {
                        // Dividing the byte count by 2 gives the number of 16-bit values; an
                        // unchanged position means nothing new has arrived.
                        newValueCount = (currentRealPosition - prevPos) / 2;
                        hasNewValues = true;
                    }
                    // The scale factor is refreshed only when m_iVolume differs from the last
                    // value seen; a volume of 50 gives a factor of 0.5.
                    if (m_iVolume != currentVolume)
                    {
                        currentVolume = m_iVolume;
                        m_dataBuffer.m_fFactor = m_iVolume / 100f;
                    }
                    if (hasNewValues)
                    {
                        lock (lockObject)
                        {
                            // Appends at the current fill length, reading from byte offset prevPos.
                            m_captureBuffer.Read(m_dataBuffer.m_arrSamples, m_dataBuffer.m_iCurrentLength, newValueCount, prevPos, LockFlags.None);
                            m_dataBuffer.m_iCurrentLength += newValueCount;
                        }
                        hasNewValues = false;
                    }
                    // prevPos advances on every poll, whether or not anything was read.
                    prevPos = currentRealPosition;
                    Thread.Sleep(10);
                }
                // The unsubscribe and the stop request also run when the buffer worker failed to
                // start.
                m_captureBuffer.Stop();
                m_dataBuffer.DataGenerated -= m_dataBuffer_DataGenerated;
                m_dataBuffer.StopRequest();
            }
            DirectSoundCleanUp();
            m_thread = null;
            if (this.Stopped != null)
            {
                this.Stopped();
            }
        }

        /// <summary>
        /// Each object is released in its own try, so a failure while disposing the buffer does not
        /// skip the capture device; both fields end up null either way.
        /// </summary>
        private void DirectSoundCleanUp()
        {
            try
            {
                if (m_captureBuffer != null)
                {
                    m_captureBuffer.Stop();
                    m_captureBuffer.Dispose();
                    m_captureBuffer = null;
                }
            }
            catch
            {
                m_captureBuffer = null;
            }
            try
            {
                if (m_directSoundCapture != null)
                {
                    m_directSoundCapture.Dispose();
                    m_directSoundCapture = null;
                }
            }
            catch
            {
                m_directSoundCapture = null;
            }
        }

        /// <summary>
        /// A null or empty key is stored as given; any other key must pass
        /// LicenseChecker.IsDeployable, or an ArgumentException is thrown and nothing changes.
        /// Storing a key makes the next CheckLicense call revalidate.
        /// </summary>
        public static void SetDeploymentKey(string deploymentKey)
        {
            lock (SetDeploymentKeyLock)
            {
                if (!string.IsNullOrEmpty(deploymentKey) && !LicenseChecker.IsDeployable(deploymentKey))
                {
                    throw new ArgumentException("Only valid deployment license keys are accepted.");
                }
                DeploymentKey = deploymentKey;
                HasDeploymentKeyChanged = true;
            }
        }
    }
}

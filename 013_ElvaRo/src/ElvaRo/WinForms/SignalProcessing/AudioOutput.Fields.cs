/*
 * Holds the state shared by the UI thread, the thread that calls AddSamples, and the background
 * write thread. The staging buffers are guarded by _buffLocker, next to the DirectSound device and
 * buffer. The format settings can be changed only while output is disabled. Volume and pan are
 * kept already converted to DirectSound units. The static constructor runs the DirectX
 * initialization once, before the type is first used.
 */
using System;

namespace ElvaRo.WinForms.SignalProcessing
{
    public sealed partial class AudioOutput : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Guards _buffByte, _buffShort and _countBytes, which AddSamples fills and StreamWrite
        /// drains.
        /// </summary>
        [NonSerialized]
        private object _buffLocker = new object();

        [NonSerialized]
        private byte[] _buffByte;
        [NonSerialized]
        private short[] _buffShort;

        [NonSerialized]
        private SharpDX.DirectSound.DirectSound _outputDevice = null;
        [NonSerialized]
        private System.Threading.Thread _streamWriteThread = null;

        /// <summary>
        /// Number of sample elements (shorts in 16-bit mode, not bytes) waiting in the staging
        /// array; interleaved stereo adds two per frame.
        /// </summary>
        [NonSerialized]
        private int _countBytes = 0;
        private const int BUFFER_QUEUE = 2;

        /// <summary>
        /// Clamp limits set by InitializeOutputDevice: 0..255 for 8-bit, -32768..32767 for 16-bit.
        /// </summary>
        [NonSerialized]
        private int _maxVal;
        [NonSerialized]
        private int _minVal;
        internal const int MAX_BITS_PER_SAMPLE = 16;

        internal bool _isOutputEnabled = DEFAULT_IS_OUTPUT_ENABLED;//disabled
        internal PlaybackDeviceInfo _playbackDevice = DEFAULT_PLAYBACK_DEVICE;
        internal int _balance = DEFAULT_BALANCE;
        /// <summary>
        /// Pan in DirectSound units (-10000..10000); GetSoundLevel(0) gives 0, which is centred.
        /// </summary>
        internal int _pan = GetSoundLevel(DEFAULT_BALANCE);
        internal const bool DEFAULT_IS_OUTPUT_ENABLED = false;//disabled
        internal const bool DEFAULT_IS_STEREO = true;
        internal const PlaybackDeviceInfo DEFAULT_PLAYBACK_DEVICE = null;
        internal const int DEFAULT_SAMPLES_PER_SECOND = 44100;
        internal const int SOUND_LEVEL = 100;
        internal const int DEFAULT_BALANCE = 0;
        internal const int KEY_CHECK_INDEX = 7;
        internal int _samplesPerSecond = DEFAULT_SAMPLES_PER_SECOND;
        internal int _bitsPerSample = MAX_BITS_PER_SAMPLE;
        internal bool _isStereo = DEFAULT_IS_STEREO;
        internal int _volumePercent = SOUND_LEVEL;
        /// <summary>
        /// Attenuation in DirectSound units; GetSoundLevelRaw(100) gives 0, which is full level.
        /// </summary>
        internal int _volume = GetSoundLevelRaw(SOUND_LEVEL);

        [NonSerialized]
        internal byte[] _deploymentRedistributionKey = InternalUtils.CreateLicenseBuffer();
        /// <summary>
        /// When true, AddSamples discards input and the write thread leaves its loop; it stays true
        /// until output is enabled.
        /// </summary>
        [NonSerialized]
        internal volatile bool _needDisposeSound = true;
        /// <summary>
        /// Bytes per sample element: 1 for 8-bit and 2 for 16-bit. It turns element counts into
        /// byte offsets in the DirectSound buffer.
        /// </summary>
        [NonSerialized]
        private int _byteMultiplier;
        [NonSerialized]
        private SharpDX.DirectSound.SecondarySoundBuffer _outputSound = null;
        [NonSerialized]
        private volatile int _percentOfFuncionality = Int32.MinValue;
        [NonSerialized]
        private System.Action<object, ElvaRo.Licensing.CustomDataEventArgs> _licenseChangedHandler;
        [NonSerialized]
        private object _licenseInitLocker = new object();
        [NonSerialized]
        internal bool _isLicensed;

        #region Static fields
        private static readonly bool _isDirectSoundLoaded;
        private static readonly object _deploymentKeyLocker = new object();
        internal static string _deploymentKey = string.Empty;
        internal static bool _redistributionKeyChanged = false;
        #endregion

        static AudioOutput()
        {
            string directXDiag;
            _isDirectSoundLoaded = DirectXInit.InitDirectX(out directXDiag, DirectXInit.DxVersion.None);
        }
    }
}

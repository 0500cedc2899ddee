/*
 * Exposes the playback settings as designer-visible properties and keeps them in step with the
 * trackbars, checkbox and device list. Bit depth, channels, rate and device are ignored while
 * output is enabled, because the running device was built from them. Setters touch controls only
 * once the control has a parent, marshalling to the UI thread when needed. The checkbox and device
 * setters detach their own handler first so the change does not feed back. ParentChanged copies
 * stored values into the trackbars.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.ComponentModel;
using SharpDX.DirectSound;
using System;

namespace ElvaRo.WinForms.SignalProcessing
{
    public sealed partial class AudioOutput : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Audio playback balance.
        /// </summary>
        [Category("AudioOutput")]
        [Description("Audio playback balance.")]
        [DefaultValue(DEFAULT_BALANCE)]
        public int Balance
        {
            get
            {
                return _balance;
            }
            // Clamps to -100..100 (150 becomes 100) and stores the pan that StreamWrite reads.
            // Updates the trackbar and label only when parented.
            set
            {
                int balance = value;
                if (balance < -SOUND_LEVEL)
                {
                    balance = -SOUND_LEVEL;
                }
                else if (balance > SOUND_LEVEL)
                {
                    balance = SOUND_LEVEL;
                }
                _balance = balance;
                _pan = GetSoundLevel(balance);
                if (base.Parent != null)
                {
                    if (base.InvokeRequired)
                    {
                        base.Invoke(new Action(() =>
                        {
                            bal.Value = balance;
                            UpdateLabels();
                        }));
                    }
                    else
                    {
                        bal.Value = balance;
                        UpdateLabels();
                    }
                }
            }
        }


        /// <summary>
        /// Bits per sample.
        /// </summary>
        [Category("AudioOutput")]
        [Description("Bits per sample, i.e. how many bits are allocated per one sample.")]
        [DefaultValue(MAX_BITS_PER_SAMPLE)]
        public int BitsPerSample
        {
            get
            {
                return _bitsPerSample;
            }
            // Ignored while output is enabled; any value other than 8 or 16 becomes 16.
            set
            {
                if (!_isOutputEnabled)
                {
                    if (value == 8 || value == MAX_BITS_PER_SAMPLE)
                    {
                        _bitsPerSample = value;
                    }
                    else
                    {
                        _bitsPerSample = MAX_BITS_PER_SAMPLE;
                    }
                }
            }
        }

        /// <summary>
        /// State of this instance (enabled or not).
        /// </summary>
        [Category("AudioOutput")]
        [Description("State of this instance (enabled or not).")]
        [DefaultValue(DEFAULT_IS_OUTPUT_ENABLED)]
        public bool IsOutputEnabled
        {
            get
            {
                return _isOutputEnabled;
            }
            // The checkbox handler calls this setter, so the handler is removed while Checked is
            // set to avoid a second, re-entrant call.
            set
            {
                if (base.Parent != null)
                {
                    chkActive.CheckedChanged -= chkActive_CheckedChanged;
                    if (base.InvokeRequired)
                    {
                        base.Invoke(new Action(() => chkActive.Checked = value));
                    }
                    else
                    {
                        chkActive.Checked = value;
                    }
                    chkActive.CheckedChanged += chkActive_CheckedChanged;
                }
                // Clearing _needDisposeSound lets the next AddSamples call create the device;
                // setting it makes the write thread stop and dispose.
                _needDisposeSound = !value;
                _isOutputEnabled = value;
            }
        }

        /// <summary>
        /// Is audio stereo or mono.
        /// </summary>
        [Category("AudioOutput")]
        [Description("Is audio stereo or mono.")]
        [DefaultValue(DEFAULT_IS_STEREO)]
        public bool IsStereo
        {
            get
            {
                return _isStereo;
            }
            set
            {
                if (!_isOutputEnabled)
                {
                    _isStereo = value;
                }
            }
        }

        /// <summary>
        /// Windows playback device used for audio output.
        /// </summary>
        [Category("AudioOutput")]
        [Description("Windows playback device user for audio output.")]
        [DefaultValue((object)null)]
        public PlaybackDeviceInfo PlaybackDevice
        {
            get
            {
                return _playbackDevice;
            }
            // Accepted only while disabled, and only if a currently enumerated device has the same
            // DriverGuid; otherwise the value is dropped. A null value matches only a device whose
            // guid is Guid.Empty.
            set
            {
                if (!_isOutputEnabled)
                {
                    Guid driverGuid = Guid.Empty;
                    if (value != null)
                    {
                        driverGuid = value.DriverGuid;
                    }
                    PlaybackDeviceInfo device = null;
                    foreach (PlaybackDeviceInfo info in GetPlaybackDevices())
                    {
                        if (info.DriverGuid == driverGuid)
                        {
                            device = info;
                            break;
                        }
                    }
                    if (device != null)
                    {
                        // The field keeps the passed object, while the combo box selects the
                        // enumerated instance with the matching guid.
                        _playbackDevice = value;
                        if (base.Parent != null)
                        {
                            cmbOutputDevice.SelectedIndexChanged -= cmbOutputDevice_SelectedIndexChanged;
                            if (base.InvokeRequired)
                            {
                                base.Invoke(new Action(() => cmbOutputDevice.SelectedItem = device));
                            }
                            else
                            {
                                cmbOutputDevice.SelectedItem = device;
                            }
                            cmbOutputDevice.SelectedIndexChanged += cmbOutputDevice_SelectedIndexChanged;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Samples per second.
        /// </summary>
        [Category("AudioOutput")]
        [Description("Samples per second, i.e. how many samples are genereate per second.")]
        [DefaultValue(DEFAULT_SAMPLES_PER_SECOND)]
        public int SamplesPerSecond
        {
            get
            {
                return _samplesPerSecond;
            }
            set
            {
                if (!_isOutputEnabled)
                {
                    // Negative rates become 0; no upper bound is applied here.
                    if (value < 0)
                    {
                        _samplesPerSecond = 0;
                    }
                    else
                    {
                        _samplesPerSecond = value;
                    }
                }
            }
        }

        /// <summary>
        /// Volume (0-100).
        /// </summary>
        [Category("AudioOutput")]
        [Description("Volume (0-100).")]
        [DefaultValue(SOUND_LEVEL)]
        public int Volume
        {
            get
            {
                return _volumePercent;
            }
            // Clamps to 0..100 and converts to attenuation for StreamWrite: 50 stores -602 in
            // _volume.
            set
            {
                int volume = value;
                if (volume < 0)
                {
                    volume = 0;
                }
                else if (volume > SOUND_LEVEL)
                {
                    volume = SOUND_LEVEL;
                }
                _volumePercent = volume;
                _volume = GetSoundLevelRaw(volume);
                if (base.Parent != null)
                {
                    if (base.InvokeRequired)
                    {
                        base.Invoke(new Action(() =>
                        {
                            vol.Value = volume;
                            UpdateLabels();
                        }));
                    }
                    else
                    {
                        vol.Value = volume;
                        UpdateLabels();
                    }
                }
            }
        }

        /// <summary>
        /// Called from the constructor. Copies the designer's initial checkbox and trackbar values
        /// into the fields, then lists devices and selects the first with the selection handler
        /// detached. With no devices _playbackDevice stays null, and InitializeOutputDevice returns
        /// false.
        /// </summary>
        private void InitializeControl()
        {
            InitializeComponent();
            UpdateLabels();
            _needDisposeSound = !chkActive.Checked;
            _balance = bal.Value;
            _pan = GetSoundLevel(bal.Value);
            _volumePercent = vol.Value;
            _volume = GetSoundLevelRaw(vol.Value);
            cmbOutputDevice.Items.Clear();
            List<PlaybackDeviceInfo> devices = GetPlaybackDevices();
            if (devices.Count > 0)
            {
                cmbOutputDevice.SelectedIndexChanged -= cmbOutputDevice_SelectedIndexChanged;
                foreach (PlaybackDeviceInfo device in devices)
                {
                    cmbOutputDevice.Items.Add(device);
                }
                cmbOutputDevice.SelectedIndex = 0;
                cmbOutputDevice.SelectedIndexChanged += cmbOutputDevice_SelectedIndexChanged;
                _playbackDevice = devices[0];
            }
        }

        /// <summary>
        /// Routes user clicks through IsOutputEnabled, so the UI and code take the same path.
        /// </summary>
        private void chkActive_CheckedChanged(object sender, System.EventArgs e)
        {
            IsOutputEnabled = chkActive.Checked;
        }

        /// <summary>
        /// Takes effect at the next device creation; a device already running is not changed.
        /// </summary>
        private void cmbOutputDevice_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            _playbackDevice = cmbOutputDevice.SelectedItem as PlaybackDeviceInfo;
        }

        /// <summary>
        /// User drags update the fields directly, and the write thread applies them before its next
        /// chunk.
        /// </summary>
        private void vol_Scroll(object sender, System.EventArgs e)
        {
            _volumePercent = vol.Value;
            _volume = GetSoundLevelRaw(vol.Value);
            UpdateLabels();
        }

        private void bal_Scroll(object sender, System.EventArgs e)
        {
            _balance = bal.Value;
            _pan = GetSoundLevel(bal.Value);
            UpdateLabels();
        }

        /// <summary>
        /// Shows volume as a percentage, and balance as side plus amount: -40 shows Left 40% and 25
        /// shows Right 25%.
        /// </summary>
        private void UpdateLabels()
        {
            labelVol.Text = vol.Value.ToString() + "%";
            int balance = bal.Value;
            if (balance < 0)
            {
                labelBal.Text = "Left " + (-bal.Value).ToString() + "%";
            }
            else if (balance > 0)
            {
                labelBal.Text = "Right " + bal.Value.ToString() + "%";
            }
            else
            {
                labelBal.Text = "Balanced";
            }
        }

        /// <summary>
        /// Enables the output.
        /// </summary>
        public void Start()
        {
            // The device itself is built lazily by the next AddSamples call.
            IsOutputEnabled = true;
        }

        /// <summary>
        /// Requests the output to stop.
        /// </summary>
        public void StopRequest()
        {
            // Only signals the stop; the write thread finishes and raises Stopped on its own
            // thread later.
            IsOutputEnabled = false;
        }

        /// <summary>
        /// Returns the playback devices of this computer.
        /// </summary>
        public static List<PlaybackDeviceInfo> GetPlaybackDevices()
        {
            // New PlaybackDeviceInfo objects are built on each call, which is why PlaybackDevice
            // matches devices by DriverGuid.
            List<SharpDX.DirectSound.DeviceInformation> deviceInfos = SharpDX.DirectSound.DirectSound.GetDevices();
            List<PlaybackDeviceInfo> devices = new List<PlaybackDeviceInfo>(deviceInfos.Count);
            foreach (SharpDX.DirectSound.DeviceInformation info in deviceInfos)
            {
                devices.Add(new PlaybackDeviceInfo(info.Description, info.DriverGuid, info.ModuleName));
            }
            return devices;
        }

        /// <summary>
        /// Balance and Volume skip trackbar updates while unparented, so the stored values are
        /// copied in once a parent appears.
        /// </summary>
        private void AudioOutput_ParentChanged(object sender, System.EventArgs e)
        {
            if (base.Parent != null)
            {
                bal.Value = _balance;
                vol.Value = _volumePercent;
                UpdateLabels();
            }
        }
    }
}

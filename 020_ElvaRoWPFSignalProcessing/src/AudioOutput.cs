namespace ElvaRo.WPF.SignalProcessing
{
  using System;
  using System.Windows;
  using System.ComponentModel;
  using SharpDX.DirectSound;
  using System.Collections.Generic;

  /// <summary>
  /// Provides ability to play audio along the visualization of it.
  /// </summary>
  public sealed class AudioOutput : FrameworkElement
  {
    /// <summary>
    /// Occurs when audio playback has started.
    /// </summary>
    public event StartedEventHandler Started;

    /// <summary>
    /// Occurs when audio playback has stopped.
    /// </summary>
    public event StoppedEventHandler Stopped;


    /// <summary>
    /// Stopped carries no arguments. Handlers subscribed on the element are raised here.
    /// </summary>
    private void OnStopped()
    {
      if (Stopped != null)
        Stopped();
    }

    /// <summary>
    /// The arguments raised are rebuilt from the current output format, with a channel count of 2
    /// for stereo and 1 otherwise.
    /// </summary>
    private void OnStarted(StartedEventArgs e)
    {
      if (Started != null)
        Started(new StartedEventArgs(_audioOutput.m_iSamplesPerSecond, _audioOutput.m_iBitsPerSample, _audioOutput.m_bIsStereo ? 2 : 1));
    }

    private AudioOutputM _audioOutput;

    IDataSource dataSource;

    /// <summary>
    /// Initializes a new instance of <see cref="AudioOutput"/> class.
    /// </summary>
    public AudioOutput()
    {
      // _audioOutput must exist before PlaybackDevice is set, because the coerce and changed
      // callbacks dereference it.
      _audioOutput = new AudioOutputM();
      _audioOutput.Started += OnStarted;
      _audioOutput.Stopped += OnStopped;
      this.DataContextChanged += AudioOutput_DataContextChanged;
      // With no playback devices, PlaybackDevice stays null.
      var devices = GetPlaybackDevices();
      if (devices.Count > 0)
        PlaybackDevice = devices[0];

    }

    #region Public Properties

    /// <summary>Gets or sets audio playback balance.</summary>
    /// <value>The current audio playback balance.</value>
    /// <remarks>Value 0 is the default and indicates audio is heard with the same intensity from both speakers.<br />
    /// Value -100 is all left.<br />
    /// Value 100 is all right.</remarks>
    [Category("AudioOutput")]
    [Description("Audio playback balance.")]
    public int Balance
    {
      get { return (int)GetValue(BalanceProperty); }
      set { SetValue(BalanceProperty, value); }
    }

    /// <summary>Gets or sets how many bits are allocated per one sample (usually 16).</summary>
    /// <value>How many bits are allocated per one sample.</value>
    [Category("AudioOutput")]
    [Description("Bits per sample, i.e. how many bits are allocated per one sample.")]
    public int BitsPerSample
    {
      get { return (int)GetValue(BitsPerSampleProperty); }
      set { SetValue(BitsPerSampleProperty, value); }
    }

    /// <summary>Gets or sets the state of this instance (enabled or not).</summary>
    /// <value><c>true</c> if this instance is enabled, otherwise <c>false</c>.</value>
    [Category("AudioOutput")]
    [Description("State of this instance (enabled or not).")]
    public bool IsOutputEnabled
    {
      get { return (bool)GetValue(IsOutputEnabledProperty); }
      set { SetValue(IsOutputEnabledProperty, value); }
    }

    /// <summary>Gets or sets whether audio is stereo or mono.</summary>
    /// <value><c>true</c> if audio is stereo, otherwise <c>false</c> (mono).</value>
    [Category("AudioOutput")]
    [Description("Is audio stereo or mono.")]
    public bool IsStereo
    {
      get { return (bool)GetValue(IsStereoProperty); }
      set { SetValue(IsStereoProperty, value); }
    }

    // (0-100)
    /// <summary>Gets or sets the volume.</summary>
    /// <value>The volume (0-100).</value>
    [Category("AudioOutput")]
    [Description("Volume (0-100).")]
    public int Volume
    {
      get { return (int)GetValue(VolumeProperty); }
      set { SetValue(VolumeProperty, value); }
    }

    /// <summary>Gets or sets Windows audio playback device used for audio output.</summary>
    /// <value>Windows audio playback device used for audio output.</value>
    [Category("AudioOutput")]
    [Description("Windows playback device user for audio output.")]
    public PlaybackDeviceInfo PlaybackDevice
    { get { return GetValue(PlaybackDeviceProperty) as PlaybackDeviceInfo; } set { SetValue(PlaybackDeviceProperty, value); } }

    /// <summary>Gets or sets the samples per second.</summary>
    /// <value>Samples per second, i.e. how many samples are genereate per second.</value>
    [Category("AudioOutput")]
    [Description("Samples per second, i.e. how many samples are genereate per second.")]
    public int SamplesPerSecond
    {
      get { return (int)GetValue(SamplesPerSecondProperty); }
      set { SetValue(SamplesPerSecondProperty, value); }
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// Disconnect the old source before replacing it, so it no longer calls into this element. A
    /// data context that yields no source leaves nothing connected.
    /// </summary>
    private void AudioOutput_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if(dataSource != null)
        dataSource.Disconnect(this);
      dataSource = DataSource.GetDataSource(e.NewValue);
      if(dataSource != null)
        dataSource.Connect(this, DataSource_DataGenerated, DataSource_Started, DataSource_Stopped);
    }

    private void DataSource_DataGenerated(DataGeneratedEventArgs e)
    {
      _audioOutput.AddSamples(e.Samples, this);
    }

    private void DataSource_Started(StartedEventArgs e)
    {
      // Dependency properties may only be set on the owning thread, so the values are marshalled
      // through the Dispatcher. The format must be set before IsOutputEnabled turns true. Enabling
      // locks the output, and after that the coerce callbacks keep the current rate, stereo flag
      // and resolution and ignore new values.
      Dispatcher.Invoke((Action)(() =>
      {
        BitsPerSample = e.BitsPerSample;
        IsStereo = e.ChannelCount == 2;
        SamplesPerSecond = (int)e.SamplesPerSecond;
        IsOutputEnabled = true;
      }));
    }

    private void DataSource_Stopped()
    {
      // Disabling unlocks the output, so the next Started can apply a new format.
      Dispatcher.Invoke((Action)(() => { IsOutputEnabled = false; }));
    }

    /// <summary>
    /// Adds the samples.
    /// </summary>
    /// <param name="samples">The samples.</param>
    public void AddSamples(double[][] samples)
    {
      _audioOutput.AddSamples(samples, this);
    }

    /// <summary>
    /// Stars audio playback.
    /// </summary>
    public void Start()
    {
      IsOutputEnabled = true;
    }

    /// <summary>
    /// Stops audio playback.
    /// </summary>
    public void StopRequest()
    {
      IsOutputEnabled = false;
    }

    /// <summary>
    /// Sets the License Deployment Key for LightningChart WPF.
    /// </summary>
    /// <param name="deploymentKey">License Deployment Key</param>
    public static void SetDeploymentKey(string deploymentKey)
    {
      AudioOutputM.SetDeploymentKey(deploymentKey);
    }

    #endregion
    #region internal Methods
    /// <summary>
    /// These callbacks are only registered on AudioOutput, so the cast always holds.
    /// </summary>
    private static void PropertyChangedCallback_DeviceProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var ao = d as AudioOutput;
      ao._audioOutput.m_playbackDevice = e.NewValue as PlaybackDeviceInfo;
    }
    /// <summary>
    /// While playback is locked, a device change is rejected and the current device is returned.
    /// Otherwise the value is matched by DriverGuid against a fresh enumeration, and a null value
    /// is looked up as Guid.Empty. If nothing matches, the current device is kept, so an unknown or
    /// removed device never replaces it.
    /// </summary>
    private static object DevicePropertyCallback(DependencyObject d, object baseValue)
    {
      var ao = d as AudioOutput;
      if(ao._audioOutput.m_bIsOutputEnabled)
        return ao._audioOutput.m_playbackDevice;
      var guid = Guid.Empty;
      if( baseValue != null)
        guid = (baseValue as PlaybackDeviceInfo).DriverGuid;
      PlaybackDeviceInfo device = null;
      foreach (var item in GetPlaybackDevices())
      {// find current
        if (item.DriverGuid == guid)
        {
          device = item;
          break;
        }
      }
      if (device == null)
        return ao._audioOutput.m_playbackDevice;//fallback
      return device;
    }

    #endregion

    #region Dependency Properties
    /// <summary>
    /// Balance of left and right speakers.
    /// </summary>
    public static readonly DependencyProperty BalanceProperty = DependencyProperty.Register("Balance", typeof(int), typeof(AudioOutput), new PropertyMetadata(AudioOutputM.DefaultBalance, PropertyChangedCallback_Balance, BalanceCoerce));
    /// <summary>
    /// Sample resolution.
    /// </summary>
    public static readonly DependencyProperty BitsPerSampleProperty = DependencyProperty.Register("BitsPerSample", typeof(int), typeof(AudioOutput), new PropertyMetadata(AudioOutputM.DefaultBitsPerSample, PropertyChangedCallback_SampleResolution, SampleResolutionCoerce));

    /// <summary>
    /// Is currently outputting the audio or should stop.
    /// </summary>
    public static readonly DependencyProperty IsOutputEnabledProperty = DependencyProperty.Register("IsOutputEnabled", typeof(bool), typeof(AudioOutput), new PropertyMetadata(false, PropertyChangedCallback_IsOutputEnabled, IsOutputEnabledCoerce));

    /// <summary>
    /// Do we have a stereo or mono as input.
    /// </summary>
    public static readonly DependencyProperty IsStereoProperty = DependencyProperty.Register("IsStereo", typeof(bool), typeof(AudioOutput), new PropertyMetadata(true, PropertyChangedCallback_Stereo, StereoCoerce));

    /// <summary>
    /// Output device.
    /// </summary>
    public static readonly DependencyProperty PlaybackDeviceProperty = DependencyProperty.Register("PlaybackDevice", typeof(PlaybackDeviceInfo), typeof(AudioOutput), new PropertyMetadata(null, PropertyChangedCallback_DeviceProperty, DevicePropertyCallback));
    /// <summary>
    /// Sampling frequency (Samples per seconds)
    /// </summary>
    public static readonly DependencyProperty SamplesPerSecondProperty = DependencyProperty.Register("SamplesPerSecond", typeof(int), typeof(AudioOutput), new PropertyMetadata(AudioOutputM.DefaultSamplesPerSecond, PropertyChangedCallback_SampleFrequency, SampleFrequencyCoerce));

    /// <summary>
    /// Volume level (0-100)
    /// </summary>
    public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume", typeof(int), typeof(AudioOutput), new PropertyMetadata(AudioOutputM.DefaultVolume, PropertyChangedCallback_Volume, VolumeCoerce));
    #endregion

    #region Callbacks and CoerceValueCallback
    /// <summary>
    /// Stores both the coerced value and its converted form. Balance is not locked and can change
    /// during playback.
    /// </summary>
    private static void PropertyChangedCallback_Balance(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var ao = d as AudioOutput;
      ao._audioOutput.m_iPan = (int)e.NewValue;
      ao._audioOutput.m_iPanDirectSound = AudioOutputM.ConvertBalance((int)e.NewValue);
    }

    /// <summary>
    /// Clamps to [-100, 100]. For example, 150 becomes 100 and -130 becomes -100.
    /// </summary>
    private static object BalanceCoerce(DependencyObject d, object baseValue)
    {
      int value = (int)baseValue;
      if (value < -100)
        return -100;
      if (value > 100)
        return 100;
      return baseValue;
    }

    /// <summary>
    /// Like Balance, volume is not locked and can change during playback.
    /// </summary>
    private static void PropertyChangedCallback_Volume(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var ao = d as AudioOutput;
      ao._audioOutput.m_iVolume = (int)e.NewValue;
      ao._audioOutput.m_iVolumeDirectSound = AudioOutputM.ConvertVolume((int)e.NewValue);
    }

    /// <summary>
    /// Clamps to [0, 100]. For example, -5 becomes 0 and 120 becomes 100.
    /// </summary>
    private static object VolumeCoerce(DependencyObject d, object baseValue)
    {
      int value = (int)baseValue;
      if (value < 0)
        return 0;
      if (value > 100)
        return 100;
      return baseValue;
    }
    private static void PropertyChangedCallback_SampleFrequency(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var ao = d as AudioOutput;
      ao._audioOutput.m_iSamplesPerSecond = (int)e.NewValue;
    }
    /// <summary>
    /// While locked, the current rate is kept. Negative values become 0. There is no upper bound,
    /// and 0 is accepted.
    /// </summary>
    private static object SampleFrequencyCoerce(DependencyObject d, object baseValue)
    {
      var ao = d as AudioOutput;
      if (ao._audioOutput.m_bIsOutputEnabled)
        return ao._audioOutput.m_iSamplesPerSecond;
      int value = (int)baseValue;
      if (value < 0)
        return 0;
      return baseValue;
    }

    private static void PropertyChangedCallback_Stereo(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var ao = d as AudioOutput;
      ao._audioOutput.m_bIsStereo = (bool)e.NewValue;
    }

    /// <summary>
    /// While locked, the current channel mode is kept.
    /// </summary>
    private static object StereoCoerce(DependencyObject d, object baseValue)
    {
      var ao = d as AudioOutput;
      if (ao._audioOutput.m_bIsOutputEnabled)
        return ao._audioOutput.m_bIsStereo;
      return baseValue;
    }
    private static void PropertyChangedCallback_SampleResolution(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var ao = d as AudioOutput;
      ao._audioOutput.m_iBitsPerSample = (int)e.NewValue;
    }

    /// <summary>
    /// While locked, the current value is kept. Only 8 and 16 are accepted; any other value, such
    /// as 24, becomes 16.
    /// </summary>
    private static object SampleResolutionCoerce(DependencyObject d, object baseValue)
    {
      var ao = d as AudioOutput;
      if (ao._audioOutput.m_bIsOutputEnabled)
        return ao._audioOutput.m_iBitsPerSample;
      int bits = (int)baseValue;
      if (bits != 16 && bits != 8)
        return 16;
      return baseValue;
    }

    private static object IsOutputEnabledCoerce(DependencyObject d, object baseValue)
    {
      return baseValue;
    }

    /// <summary>
    /// Locked and Unlocked are always set as opposites. Locking freezes device, rate, stereo and
    /// resolution until output is disabled.
    /// </summary>
    private static void PropertyChangedCallback_IsOutputEnabled(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var ao = d as AudioOutput;
      bool isOutput = (bool)e.NewValue;
      ao._audioOutput.m_bIsOutputEnabled = isOutput;
      ao._audioOutput.m_bShouldThreadStop = !isOutput;
    }

    /// <summary>
    /// Temorary enumerating of the playback devices.
    /// </summary>
    /// <returns>Collection of the windows installed playback devices.</returns>
    public static List<PlaybackDeviceInfo> GetPlaybackDevices()
    {
      var deviceInfos = DirectSound.GetDevices();
      List<PlaybackDeviceInfo> playbackDevices = new List<PlaybackDeviceInfo>(deviceInfos.Count);
      foreach (var deviceInfo in deviceInfos)
        playbackDevices.Add(new PlaybackDeviceInfo(deviceInfo.Description, deviceInfo.DriverGuid, deviceInfo.ModuleName));

      return playbackDevices;
    }
    #endregion
  }

}

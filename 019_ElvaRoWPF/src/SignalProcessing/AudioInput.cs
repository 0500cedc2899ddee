/*
 * Wraps an AudioInputM capture controller in a WPF element, so capture settings can be set through
 * dependency properties and listeners can subscribe to data, start and stop events. Each
 * property's change callback copies the new value into a matching controller field. While input is
 * enabled, most coerce callbacks return the controller's current value, so those settings cannot
 * change during capture. Setting IsInputEnabled to true calls StartMe, while setting it to false
 * only raises a stop flag on the controller. Controller events pass through the notify methods,
 * which forward them with StaticTools.FireEvent and the controller's thread-invoking flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using SharpDX.DirectSound;

namespace ElvaRo.WPF.SignalProcessing
{
  /// <summary>
  /// Audio input device capturing signal from a Windows recording device.
  /// </summary>
  public sealed class AudioInput : FrameworkElement, IDataSource
  {
    public AudioInput()
    {
      // The controller must exist before anything else, because the event wiring here and every
      // coerce and change callback read or write its fields.
      m_oInputController = new AudioInputM();
      m_oInputController.DataGenerated += notifyDataGenerated;
      m_oInputController.Started += notifyStarted;
      m_oInputController.Stopped += notifyStopped;

      m_oSubscribers = new Dictionary<object, List<Delegate>>();

      // Preselects the first enumerated capture device. Setting RecordingDevice runs
      // CoerceRecordingDeviceProperty, which stores the matching instance from a fresh device
      // list. With no devices, the property stays null.
      List<RecordingDeviceInfo> deviceInfo = GetRecordingDevices();
      if (deviceInfo.Count > 0) {
        RecordingDevice = deviceInfo[0];
      }
    }

    /// <summary>
    /// Bits per sample, i.e. how many bits are allocated per one sample.
    /// </summary>
    [Category("AudioInput")]
    [Description("Bits per sample, i.e. how many bits are allocated per one sample.")]
    public int BitsPerSample
    {
      get { return (int)GetValue(BitsPerSampleProperty); }
      set { SetValue(BitsPerSampleProperty, value); }
    }

    /// <summary>
    /// State of this instance (enabled or not).
    /// </summary>
    [Category("AudioInput")]
    [Description("State of this instance (enabled or not).")]
    public bool IsInputEnabled
    {
      get { return (bool)GetValue(IsInputEnabledProperty); }
      set { SetValue(IsInputEnabledProperty, value); }
    }

    /// <summary>
    /// Is audio stereo or mono.
    /// </summary>
    [Category("AudioInput")]
    [Description("Is audio stereo or mono.")]
    public bool IsStereo
    {
      get { return (bool)GetValue(IsStereoProperty); }
      set { SetValue(IsStereoProperty, value); }
    }

    /// <summary>
    /// Windows recording device used for audio playback.
    /// </summary>
    /// <value>The device.</value>
    [Category("AudioInput")]
    [Description("Windows recording device used for audio playback.")]
    public RecordingDeviceInfo RecordingDevice
    {
      get { return (RecordingDeviceInfo)GetValue(RecordingDeviceProperty); }
      set { SetValue(RecordingDeviceProperty, value); }
    }

    /// <summary>
    /// Sampling frequency, i.e. how many samples are generated per second.
    /// </summary>
    [Category("AudioInput")]
    [Description("Sampling frequency, i.e. how many samples are generated per second.")]
    public int SamplesPerSecond
    {
      get { return (int)GetValue(SamplesPerSecondProperty); }
      set { SetValue(SamplesPerSecondProperty, value); }
    }

    /// <summary>
    /// Are events automatically synchronized to the main UI thread.
    /// </summary>
    [Category("AudioInput")]
    [Description("Are events automatically synchronized to the main UI thread.")]
    public bool ThreadInvoking
    {
      get { return (bool)GetValue(ThreadInvokingProperty); }
      set { SetValue(ThreadInvokingProperty, value); }
    }

    /// <summary>
    /// Volume (0-100).
    /// </summary>
    [Category("AudioInput")]
    [Description("Volume (0-100).")]
    public int Volume
    {
      get { return (int)GetValue(VolumeProperty); }
      set { SetValue(VolumeProperty, value); }
    }

    //// Notify listeners
    private void notifyStopped()
    {
      // Forwards only when someone is subscribed. The flag passed to FireEvent is the one that
      // OnThreadInvokingPropertyChanged mirrors from ThreadInvoking.
      if (Stopped != null) {
        StaticTools.FireEvent(this, m_oInputController.m_bThreadInvoking, Stopped);
      }
    }

    //// Notify listeners
    private void notifyStarted(StartedEventArgs args)
    {
      if (Started != null) {
        StaticTools.FireEvent(this, m_oInputController.m_bThreadInvoking, Started, args);
      }
    }

    //// Notify listeners
    private void notifyDataGenerated(DataGeneratedEventArgs args)
    {
      int status;
      // The license is checked on every data batch. If the controller reports no valid license, a
      // positive status or a zero feature entry at index 14, the samples are replaced by
      // zero-filled arrays of the same shape. For example, 2 channels of 1024 samples become two
      // arrays of 1024 zeros. At least one channel is expected, because channel 0 sets the length
      // of each array.
      m_oInputController.CheckLicense(this, out status);

      if (!m_oInputController.m_bLicenseOk || status > 0 || m_oInputController.m_featureNumbers[14] == 0) {
        int channels = args.Samples.Length;
        int samples = args.Samples[0].Length;
        args.Samples = new double[channels][];
        for (int i = 0; i < channels; ++i) {
          args.Samples[i] = new double[samples];
        }
      }

      if (DataGenerated != null) {
        StaticTools.FireEvent(this, m_oInputController.m_bThreadInvoking, DataGenerated, args);
      }
    }

    /// <summary>
    /// Connect a listening object for data generation event.
    /// </summary>
    /// <param name="target">An object to be connected for listening data generation event.</param>
    /// <param name="dataGenerated">Data generated event delegate.</param>
    /// <param name="started">Started event argument.</param>
    /// <param name="stopped">Stopped event argument.</param>
    /// <returns>true if connecting is successful, false otherwise.</returns>
    public bool Connect(object target, DataGeneratedEventHandler dataGenerated, StartedEventHandler started, StoppedEventHandler stopped)
    {
      // Rejects the call only when all three handlers are null. Any one non-null handler is
      // enough, and the null ones are stored and added without effect.
      if (dataGenerated == null && started == null && stopped == null) {
        return false;
      }

      // Dictionary.Add throws if the target is already connected, and it does so before any
      // handler is attached. Each target can therefore be connected only once until Disconnect is
      // called.
      m_oSubscribers.Add(target, new List<Delegate> { dataGenerated, started, stopped });
      DataGenerated += dataGenerated;
      Started += started;
      Stopped += stopped;

      return true;
    }

    /// <summary>
    /// Disconnect a listening object from data generation event.
    /// </summary>
    /// <param name="target">An object to be disconnected from listening data generation event.</param>
    /// <returns>true if disconnecting is successful, false otherwise.</returns>
    public bool Disconnect(object target)
    {
      if (m_oSubscribers.ContainsKey(target)) {
        List<Delegate> handlers = m_oSubscribers[target];
        m_oSubscribers.Remove(target);
        // Indexes 0, 1 and 2 follow the order in which Connect built the list: data, started,
        // stopped. Removing a null handler leaves the event unchanged.
        DataGenerated -= handlers[0] as DataGeneratedEventHandler;
        Started -= handlers[1] as StartedEventHandler;
        Stopped -= handlers[2] as StoppedEventHandler;

        return true;
      }

      return false;
    }

    /// <summary>
    /// Start the data generation.
    /// </summary>
    public void Start()
    {
      // Capture actually starts in OnEnabledPropertyChanged. WPF calls that callback only when the
      // value changes, so calling Start while already enabled does nothing.
      IsInputEnabled = true;
    }

    /// <summary>
    /// Stop the data generation.
    /// </summary>
    public void StopRequest()
    {
      // Only sets the controller's stop flag through the change callback and returns without
      // waiting for capture to end.
      IsInputEnabled = false;
    }

    /// <summary>
    /// Deployment key for licensing and redistribution purposes
    /// </summary>
    public static void SetDeploymentKey(string deploymentKey)
    {
      // The key is stored on AudioInputM, so it is shared by every AudioInput instance.
      AudioInputM.SetDeploymentKey(deploymentKey);
    }

    /// <summary>
    /// Defaults come from AudioInputM constants. A default value does not run the change callback,
    /// so a controller field is written only once its property is explicitly set.
    /// </summary>
    public static readonly DependencyProperty SamplesPerSecondProperty =
        DependencyProperty.Register("SamplesPerSecond", typeof(int), typeof(AudioInput), new PropertyMetadata(AudioInputM.DefaultSamplesPerSecond, OnSamplesPerSecondPropertyChanged, CoerceSamplesPerSecondProperty));
    public static readonly DependencyProperty IsStereoProperty =
        DependencyProperty.Register("IsStereo", typeof(bool), typeof(AudioInput), new PropertyMetadata(true, OnIsStereoPropertyChanged, CoerceIsStereoProperty));
    public static readonly DependencyProperty BitsPerSampleProperty =
        DependencyProperty.Register("BitsPerSample", typeof(int), typeof(AudioInput), new PropertyMetadata(AudioInputM.DefaultBitPerSample, OnBitsPerSamplePropertyChanged, CoerceBitsPerSampleProperty));
    public static readonly DependencyProperty VolumeProperty =
        DependencyProperty.Register("Volume", typeof(int), typeof(AudioInput), new PropertyMetadata(AudioInputM.DefaultVolume, OnVolumePropertyChanged, CoerceVolumeProperty));
    /// <summary>
    /// IsInputEnabled starts false. Its coerce callback passes every value through, so it is never
    /// blocked.
    /// </summary>
    public static readonly DependencyProperty IsInputEnabledProperty =
        DependencyProperty.Register("IsInputEnabled", typeof(bool), typeof(AudioInput), new PropertyMetadata(false, OnEnabledPropertyChanged, CoerceIsInputEnabledProperty));
    public static readonly DependencyProperty RecordingDeviceProperty =
      DependencyProperty.Register("RecordingDevice", typeof(RecordingDeviceInfo), typeof(AudioInput), new PropertyMetadata(null, OnRecordingDevicePropertyChanged, CoerceRecordingDeviceProperty));
    /// <summary>
    /// No coerce callback is registered here, so ThreadInvoking can change even while input is
    /// enabled.
    /// </summary>
    public static readonly DependencyProperty ThreadInvokingProperty =
      DependencyProperty.Register("ThreadInvoking", typeof(bool), typeof(AudioInput), new PropertyMetadata(false, OnThreadInvokingPropertyChanged));

    // Samples per second
    private static object CoerceSamplesPerSecondProperty(DependencyObject o, object value)
    {
      AudioInput audioInput = o as AudioInput;
      // While enabled, the controller's current rate is kept. Otherwise negative values clamp to
      // 0, for example -44100 becomes 0. No upper bound is applied.
      if (audioInput.IsInputEnabled) {
        return audioInput.m_oInputController.m_iSamplesPerSecond;
      } else {
        if ((int)value < 0) {
          return 0;
        }

        return value;
      }
    }

    /// <summary>
    /// Receives the already-coerced value, so the controller field always matches the effective
    /// property value.
    /// </summary>
    private static void OnSamplesPerSecondPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as AudioInput).m_oInputController.m_iSamplesPerSecond = (int)e.NewValue;
    }

    private static void OnThreadInvokingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AudioInput controller = d as AudioInput;
      if (controller != null) {
        // Takes effect from the next event forwarded by the notify methods.
        controller.m_oInputController.m_bThreadInvoking = (bool)e.NewValue;
      }
    }

    //// Stereo
    private static object CoerceIsStereoProperty(DependencyObject o, object value)
    {
      AudioInput audioInput = o as AudioInput;
      // While enabled, the controller's current channel mode is kept. Otherwise either value is
      // accepted.
      if (audioInput.IsInputEnabled) {
        return audioInput.m_oInputController.m_bIsStereo;
      } else {
        return value;
      }
    }

    private static void OnIsStereoPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AudioInput audioInput = d as AudioInput;
      if (audioInput != null) {
        audioInput.m_oInputController.m_bIsStereo = (bool)e.NewValue;
      }
    }

    //// Bits per sample
    private static object CoerceBitsPerSampleProperty(DependencyObject o, object value)
    {
      AudioInput audioInput = o as AudioInput;
      // While enabled, the controller's value is kept. Otherwise only 8 or the default bit depth
      // is accepted, and any other value, such as 24, is replaced by the default.
      if (audioInput.IsInputEnabled) {
        return audioInput.m_oInputController.m_iBitsPerSample;
      } else {
        int bits = (int)value;
        if (bits == 8 || bits == AudioInputM.DefaultBitPerSample) {
          return value;
        }

        return AudioInputM.DefaultBitPerSample;
      }
    }

    private static void OnBitsPerSamplePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as AudioInput).m_oInputController.m_iBitsPerSample = (int)e.NewValue;
    }

    //// Enabled
    private static void OnEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AudioInput audioInput = d as AudioInput;
      if (audioInput != null) {
        // True starts capture immediately. False only requests a stop, which the controller picks
        // up through the flag.
        if ((bool)e.NewValue) {
          audioInput.m_oInputController.StartMe();
        } else {
          audioInput.m_oInputController.m_bShouldAudioInputStop = true;
        }
      }
    }

    private static object CoerceIsInputEnabledProperty(DependencyObject o, object value)
    {
      return value;
    }

    //// Volume
    private static object CoerceVolumeProperty(DependencyObject o, object value)
    {
      AudioInput audioInput = o as AudioInput;
      // While enabled, the controller's volume is kept. Otherwise the value clamps to 0 through
      // 100, for example 150 becomes 100 and -5 becomes 0.
      if (audioInput.IsInputEnabled) {
        return audioInput.m_oInputController.m_iVolume;
      } else {
        int vol = (int)value;

        if (vol > 100) {
          return 100;
        } else if (vol < 0) {
          return 0;
        } else {
          return value;
        }
      }
    }

    private static void OnVolumePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      AudioInput audioInput = d as AudioInput;
      if (audioInput != null) {
        audioInput.m_oInputController.m_iVolume = (int)e.NewValue;
      }
    }

    //// Device
    private static object CoerceRecordingDeviceProperty(DependencyObject o, object value)
    {
      // While enabled, the controller's current device is kept regardless of the requested one.
      AudioInput audioInput = o as AudioInput;
      if (audioInput.IsInputEnabled) {
        return audioInput.m_oInputController.m_recordingDevice;
      }

      Guid deviceGuid = Guid.Empty;

      if (value != null) {
        deviceGuid = (value as RecordingDeviceInfo).DriverGuid;
      }

      RecordingDeviceInfo resultDevice = null;

      // Re-enumerates the devices on every coercion and matches by DriverGuid only. The instance
      // returned comes from the fresh list, not the object that was passed in.
      foreach (RecordingDeviceInfo device in GetRecordingDevices()) {
        if (device.DriverGuid == deviceGuid) {
          resultDevice = device;
          break;
        }
      }

      if (resultDevice != null) {
        return resultDevice;
      }

      //// Return the old value
      return audioInput.m_oInputController.m_recordingDevice;
    }

    /// <summary>
    /// Stores the coerced device, which is always either a freshly enumerated instance or the
    /// controller's earlier value.
    /// </summary>
    private static void OnRecordingDevicePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as AudioInput).m_oInputController.m_recordingDevice = e.NewValue as RecordingDeviceInfo;
    }

    /// <summary>
    /// Get all recording devices.
    /// </summary>
    /// <returns>Recording devices.</returns>
    public static List<RecordingDeviceInfo> GetRecordingDevices()
    {
      // Each DirectSound capture device becomes one RecordingDeviceInfo holding its description,
      // driver GUID and module name, in enumeration order.
      List<DeviceInformation> devices = DirectSoundCapture.GetDevices();
      List<RecordingDeviceInfo> result = new List<RecordingDeviceInfo>(devices.Count);
      foreach (DeviceInformation device in devices) {
        result.Add(new RecordingDeviceInfo(device.Description, device.DriverGuid, device.ModuleName));
      }

      return result;
    }

    /// <summary>
    /// Data generated event.
    /// </summary>
    public event DataGeneratedEventHandler DataGenerated;
    /// <summary>
    /// Started event.
    /// </summary>
    public event StartedEventHandler Started;
    /// <summary>
    /// Stopped event.
    /// </summary>
    public event StoppedEventHandler Stopped;

    /// <summary>
    /// Holds the actual capture settings and state, which every property callback and the notify
    /// methods read and write.
    /// </summary>
    AudioInputM m_oInputController;
    /// <summary>
    /// Maps each connected target to its three delegates in the order data, started, stopped, so
    /// Disconnect can detach exactly those delegates.
    /// </summary>
    Dictionary<object, List<Delegate>> m_oSubscribers;
  }
}

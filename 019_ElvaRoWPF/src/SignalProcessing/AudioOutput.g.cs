using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
namespace ElvaRo.WPF.SignalProcessing
{
	/// <summary>WPF control, which allows to output audio using one of user's playback devices.</summary>
	public sealed class AudioOutput : FrameworkElement
	{
		/// <summary>Identifies the <see cref="P:ElvaRo.WPF.SignalProcessing.AudioOutput.Balance" /> dependency property.</summary>
		public static readonly DependencyProperty BalanceProperty = DependencyProperty.Register(rrtza.idezd(30955), typeof(int), typeof(AudioOutput), new PropertyMetadata(0, OnBalanceChanged, BalanceCoerce));
		/// <summary>Identifies the <see cref="P:ElvaRo.WPF.SignalProcessing.AudioOutput.BitsPerSample" /> dependency property.</summary>
		public static readonly DependencyProperty BitsPerSampleProperty = DependencyProperty.Register(rrtza.idezd(30742), typeof(int), typeof(AudioOutput), new PropertyMetadata(16, OnBitsPerSampleChanged, CoerceBitsPerSample));
		/// <summary>Identifies the <see cref="P:ElvaRo.WPF.SignalProcessing.AudioOutput.IsOutputEnabled" /> dependency property.</summary>
		public static readonly DependencyProperty IsOutputEnabledProperty = DependencyProperty.Register(rrtza.idezd(30724), typeof(bool), typeof(AudioOutput), new PropertyMetadata(false, OnIsOutputEnabledChanged, CoerceIsOutputEnabled));
		/// <summary>Identifies the <see cref="P:ElvaRo.WPF.SignalProcessing.AudioOutput.IsStereo" /> dependency property.</summary>
		public static readonly DependencyProperty IsStereoProperty = DependencyProperty.Register(rrtza.idezd(30772), typeof(bool), typeof(AudioOutput), new PropertyMetadata(true, OnIsStereoChanged, CoerceIsStereo));
		/// <summary>Identifies the <see cref="P:ElvaRo.WPF.SignalProcessing.AudioOutput.PlaybackDevice" /> dependency property.</summary>
		public static readonly DependencyProperty PlaybackDeviceProperty = DependencyProperty.Register(rrtza.idezd(30783), typeof(PlaybackDeviceInfo), typeof(AudioOutput), new PropertyMetadata(null, OnPlaybackDeviceChanged, CoercePlaybackDevice));
		/// <summary>Identifies the <see cref="P:ElvaRo.WPF.SignalProcessing.AudioOutput.SamplesPerSecond" /> dependency property.</summary>
		public static readonly DependencyProperty SamplesPerSecondProperty = DependencyProperty.Register(rrtza.idezd(30764), typeof(int), typeof(AudioOutput), new PropertyMetadata(44100, OnSamplesPerSecondChanged, CoerceSamplesPerSecond));
		/// <summary>Identifies the <see cref="P:ElvaRo.WPF.SignalProcessing.AudioOutput.Volume" /> dependency property.</summary>
		public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register(rrtza.idezd(31671), typeof(int), typeof(AudioOutput), new PropertyMetadata(100, OnVolumeChanged, CoerceVolume));
		private global::rrtyt engine;
		private IDataSource dataSource;

		private StartedEventHandler started;

		private StoppedEventHandler stopped;

		/// <summary>Occurs when playback has been started.</summary>
		public event StartedEventHandler Started
		{
			add
			{
				StartedEventHandler startedEventHandler = started;
				StartedEventHandler startedEventHandler2;
				do
				{
					startedEventHandler2 = startedEventHandler;
					StartedEventHandler value2 = (StartedEventHandler)Delegate.Combine(startedEventHandler2, value);
					startedEventHandler = System.Threading.Interlocked.CompareExchange(ref started, value2, startedEventHandler2);
				}
				while ((object)startedEventHandler != startedEventHandler2);
			}
			remove
			{
				StartedEventHandler startedEventHandler = started;
				StartedEventHandler startedEventHandler2;
				do
				{
					startedEventHandler2 = startedEventHandler;
					StartedEventHandler value2 = (StartedEventHandler)Delegate.Remove(startedEventHandler2, value);
					startedEventHandler = System.Threading.Interlocked.CompareExchange(ref started, value2, startedEventHandler2);
				}
				while ((object)startedEventHandler != startedEventHandler2);
			}
		}
		/// <summary>Occurs when playback has been stopped.</summary>
		public event StoppedEventHandler Stopped
		{
			add
			{
				StoppedEventHandler stoppedEventHandler = stopped;
				StoppedEventHandler stoppedEventHandler2;
				do
				{
					stoppedEventHandler2 = stoppedEventHandler;
					StoppedEventHandler value2 = (StoppedEventHandler)Delegate.Combine(stoppedEventHandler2, value);
					stoppedEventHandler = System.Threading.Interlocked.CompareExchange(ref stopped, value2, stoppedEventHandler2);
				}
				while ((object)stoppedEventHandler != stoppedEventHandler2);
			}
			remove
			{
				StoppedEventHandler stoppedEventHandler = stopped;
				StoppedEventHandler stoppedEventHandler2;
				do
				{
					stoppedEventHandler2 = stoppedEventHandler;
					StoppedEventHandler value2 = (StoppedEventHandler)Delegate.Remove(stoppedEventHandler2, value);
					stoppedEventHandler = System.Threading.Interlocked.CompareExchange(ref stopped, value2, stoppedEventHandler2);
				}
				while ((object)stoppedEventHandler != stoppedEventHandler2);
			}
		}

		/// <summary>WPF control, which allows to output audio using one of user's playback devices.</summary>
		public AudioOutput()
		{
			engine = new rrtyt();
			engine.hlehe += OnEngineStarted;
			engine.hlehf += OnEngineStopped;
			DataContextChanged += OnDataContextChanged;
			List<PlaybackDeviceInfo> list = GetPlaybackDevices();
			if (list.Count > 0)
			{
				PlaybackDevice = list[0];
			}
		}

		/// <summary>Audio playback balance.</summary>
		[System.ComponentModel.Category("AudioOutput")]
		[System.ComponentModel.Description("Audio playback balance.")]
		public int Balance
		{
			get
			{
				return (int)GetValue(BalanceProperty);
			}
			set
			{
				SetValue(BalanceProperty, value);
			}
		}

		/// <summary>Bits per sample, i.e. how many bits are allocated per one sample.</summary>
		[System.ComponentModel.Category("AudioOutput")]
		[System.ComponentModel.Description("Bits per sample, i.e. how many bits are allocated per one sample.")]
		public int BitsPerSample
		{
			get
			{
				return (int)GetValue(BitsPerSampleProperty);
			}
			set
			{
				SetValue(BitsPerSampleProperty, value);
			}
		}

		/// <summary>State of this instance (enabled or not).</summary>
		[System.ComponentModel.Category("AudioOutput")]
		[System.ComponentModel.Description("State of this instance (enabled or not).")]
		public bool IsOutputEnabled
		{
			get
			{
				return (bool)GetValue(IsOutputEnabledProperty);
			}
			set
			{
				SetValue(IsOutputEnabledProperty, value);
			}
		}

		/// <summary>Is audio stereo or mono.</summary>
		[System.ComponentModel.Category("AudioOutput")]
		[System.ComponentModel.Description("Is audio stereo or mono.")]
		public bool IsStereo
		{
			get
			{
				return (bool)GetValue(IsStereoProperty);
			}
			set
			{
				SetValue(IsStereoProperty, value);
			}
		}

		/// <summary>Windows playback device user for audio output.</summary>
		[System.ComponentModel.Category("AudioOutput")]
		[System.ComponentModel.Description("Windows playback device user for audio output.")]
		public PlaybackDeviceInfo PlaybackDevice
		{
			get
			{
				return GetValue(PlaybackDeviceProperty) as PlaybackDeviceInfo;
			}
			set
			{
				SetValue(PlaybackDeviceProperty, value);
			}
		}

		/// <summary>Samples per second, i.e. how many samples are genereate per second.</summary>
		[System.ComponentModel.Category("AudioOutput")]
		[System.ComponentModel.Description("Samples per second, i.e. how many samples are genereate per second.")]
		public int SamplesPerSecond
		{
			get
			{
				return (int)GetValue(SamplesPerSecondProperty);
			}
			set
			{
				SetValue(SamplesPerSecondProperty, value);
			}
		}

		/// <summary>Volume (0-100).</summary>
		[System.ComponentModel.Category("AudioOutput")]
		[System.ComponentModel.Description("Volume (0-100).")]
		public int Volume
		{
			get
			{
				return (int)GetValue(VolumeProperty);
			}
			set
			{
				SetValue(VolumeProperty, value);
			}
		}

		private void OnEngineStopped()
		{
			if (stopped != null)
			{
				rrtyu.idens(this, false, stopped, Array.Empty<object>());
			}
		}

		private void OnEngineStarted(StartedEventArgs e)
		{
			if (started != null)
			{
				rrtyu.idens(this, false, started, new StartedEventArgs(engine.ideln, engine.idelm, engine.idelk ? 2 : 1));
			}
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (dataSource != null)
			{
				dataSource.Disconnect(this);
			}
			dataSource = DataSource.GetDataSource(e.NewValue);
			if (dataSource != null)
			{
				dataSource.Connect(this, OnDataGenerated, OnSourceStarted, OnSourceStopped);
			}
		}

		private void OnDataGenerated(DataGeneratedEventArgs e)
		{
			engine.idenm(e.Samples, this);
		}

		private void OnSourceStarted(StartedEventArgs e)
		{
			Dispatcher.Invoke(new Action(() =>
			{
				BitsPerSample = e.BitsPerSample;
				IsStereo = e.ChannelCount == 2;
				SamplesPerSecond = (int)e.SamplesPerSecond;
				IsOutputEnabled = true;
			}), Array.Empty<object>());
		}

		private void OnSourceStopped()
		{
			Dispatcher.Invoke(new Action(DisableOutput), Array.Empty<object>());
		}

		/// <summary>Adds audio samples, for output.</summary>
		/// <param name="samples"> Audio samples to add. One array per samples channel. </param>
		public void AddSamples(double[][] samples)
		{
			engine.idenm(samples, this);
		}

		/// <summary>Resumes or starts audio output.</summary>
		public void Start()
		{
			IsOutputEnabled = true;
		}

		/// <summary>Pauses audio output.</summary>
		public void StopRequest()
		{
			IsOutputEnabled = false;
		}

		/// <summary>Sets deployment key for the LanneRen component library of WPF.</summary>
		/// <param name="deploymentKey"> Deployment key. </param>
		public static void SetDeploymentKey(string deploymentKey)
		{
			rrtyt.idemk(deploymentKey);
		}

		private static void OnPlaybackDeviceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as AudioOutput).engine.idenc = (e.NewValue as PlaybackDeviceInfo);
		}

		private static object CoercePlaybackDevice(DependencyObject d, object value)
		{
			AudioOutput audioOutput = d as AudioOutput;
			if (audioOutput.engine.idenb)
			{
				return audioOutput.engine.idenc;
			}
			Guid empty = Guid.Empty;
			if (value != null)
			{
				empty = (value as PlaybackDeviceInfo).DriverGuid;
			}
			PlaybackDeviceInfo playbackDeviceInfo = null;
			foreach (PlaybackDeviceInfo playbackDevice in GetPlaybackDevices())
			{
				if (playbackDevice.DriverGuid == empty)
				{
					playbackDeviceInfo = playbackDevice;
					break;
				}
			}
			if (playbackDeviceInfo == null)
			{
				return audioOutput.engine.idenc;
			}
			return playbackDeviceInfo;
		}

		private static void OnBalanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AudioOutput obj = d as AudioOutput;
			obj.engine.idend = (int)e.NewValue;
			obj.engine.idene = rrtyt.idenn((int)e.NewValue);
		}

		private static object BalanceCoerce(DependencyObject d, object value)
		{
			int num = (int)value;
			if (num < -100)
			{
				return -100;
			}
			if (num > 100)
			{
				return 100;
			}
			return value;
		}

		private static void OnVolumeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AudioOutput obj = d as AudioOutput;
			obj.engine.m_iVolume = (int)e.NewValue;
			obj.engine.idenf = rrtyt.ideno((int)e.NewValue);
		}

		private static object CoerceVolume(DependencyObject d, object value)
		{
			int num = (int)value;
			if (num < 0)
			{
				return 0;
			}
			if (num > 100)
			{
				return 100;
			}
			return value;
		}

		private static void OnSamplesPerSecondChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as AudioOutput).engine.ideln = (int)e.NewValue;
		}

		private static object CoerceSamplesPerSecond(DependencyObject d, object value)
		{
			AudioOutput audioOutput = d as AudioOutput;
			if (audioOutput.engine.idenb)
			{
				return audioOutput.engine.ideln;
			}
			if ((int)value < 0)
			{
				return 0;
			}
			return value;
		}

		private static void OnIsStereoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as AudioOutput).engine.idelk = (bool)e.NewValue;
		}

		private static object CoerceIsStereo(DependencyObject d, object value)
		{
			AudioOutput audioOutput = d as AudioOutput;
			if (audioOutput.engine.idenb)
			{
				return audioOutput.engine.idelk;
			}
			return value;
		}

		private static void OnBitsPerSampleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as AudioOutput).engine.idelm = (int)e.NewValue;
		}

		private static object CoerceBitsPerSample(DependencyObject d, object value)
		{
			AudioOutput audioOutput = d as AudioOutput;
			if (audioOutput.engine.idenb)
			{
				return audioOutput.engine.idelm;
			}
			int num = (int)value;
			if (num == 16 || num == 8)
			{
				return value;
			}
			return 16;
		}

		private static object CoerceIsOutputEnabled(DependencyObject d, object value)
		{
			return value;
		}

		private static void OnIsOutputEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AudioOutput obj = d as AudioOutput;
			bool flag = (bool)e.NewValue;
			obj.engine.idenb = flag;
			obj.engine.idela = !flag;
		}

		private void DisableOutput()
		{
			IsOutputEnabled = false;
		}

		/// <summary>Get list of available playback devices.</summary>
		/// <returns> List of PlaybackDevice. </returns>
		public static List<PlaybackDeviceInfo> GetPlaybackDevices()
		{
			List<SharpDX.DirectSound.DeviceInformation> devices = SharpDX.DirectSound.DirectSound.GetDevices();
			List<PlaybackDeviceInfo> list = new List<PlaybackDeviceInfo>(devices.Count);
			foreach (SharpDX.DirectSound.DeviceInformation item in devices)
			{
				list.Add(new PlaybackDeviceInfo(item.Description, item.DriverGuid, item.ModuleName));
			}
			return list;
		}
	}
}

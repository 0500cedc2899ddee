/*
 * Plays multichannel sample blocks through a DirectSound device as a WPF element. Callers push
 * arrays of double samples, one array per channel, into Output. Output clamps, rounds and
 * interleaves them into a shared staging buffer under bufferLock. The first push while not stopped
 * creates the sound buffer on the UI dispatcher and starts a playback thread. That thread drains
 * the staging buffer into a looping secondary buffer until isStopped is set. A license check runs
 * before each push and replaces the data with silence when it fails.
 */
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
using ElvaRo.Licensing;
using ElvaRo.WPF.SignalProcessing;

/// <summary>
/// Listens for weak license events so that another component can update licenseStatus.
/// </summary>
internal sealed class AudioOutputCore : FrameworkElement, IWeakEventListener
{
	[NonSerialized]
	private short[] sampleBuffer16;

	[NonSerialized]
	private volatile int licenseStatus = int.MinValue;

	[NonSerialized]
	private byte[] sampleBuffer8;

	[NonSerialized]
	private SharpDX.DirectSound.DirectSound directSound;

	[NonSerialized]
	private Thread playbackThread;

	[NonSerialized]
	private int bufferedSampleCount;

	[NonSerialized]
	private int maxSampleValue;

	[NonSerialized]
	private int minSampleValue;

	[NonSerialized]
	private int bytesPerSample;

	[NonSerialized]
	private SecondarySoundBuffer soundBuffer;

	[NonSerialized]
	private object licenseLock = new object();

	[NonSerialized]
	private object bufferLock = new object();

	[NonSerialized]
	internal byte[] licenseData = SignalToolsUtils.CreateLicenseBuffer();

	[NonSerialized]
	internal bool isLicensed;

	/// <summary>
	/// Output writes data only while this is false, and the playback loop runs only while it is
	/// false. Setting it true ends the thread.
	/// </summary>
	[NonSerialized]
	internal volatile bool isStopped = true;

	internal event StartedEventHandler Started;

	internal event StoppedEventHandler Stopped;

	internal const int DefaultSamplingFrequency = 44100;

	internal const int DefaultBitsPerSample = 16;

	internal const ElvaRo.WPF.SignalProcessing.PlaybackDeviceInfo DefaultDevice = null;

	private const int MaxChannelCount = 2;

	/// <summary>
	/// InitializeBuffer coerces any value other than 8 to 16.
	/// </summary>
	internal int bitsPerSample = 16;

	internal bool isStereo = true;

	internal const bool DefaultStereo = true;

	internal const int DefaultPan = 0;

	internal const bool DefaultEnabled = false;

	internal bool isEnabled;

	internal ElvaRo.WPF.SignalProcessing.PlaybackDeviceInfo device;

	internal int directSoundPan = AudioOutputCore.ToDirectSoundPan(0);

	internal int samplingFrequency = 44100;

	internal int m_iVolume = 100;

	internal int m_iPan;

	internal int directSoundVolume = AudioOutputCore.ToDirectSoundVolume(100);

	internal const int DefaultVolume = 100;

	internal const int LicenseFlagIndex = 14;

	private static readonly bool directXInitialized;

	private static readonly object deploymentKeyLock = new object();

	internal static string deploymentKey = string.Empty;

	internal static bool deploymentKeyChanged;

	public AudioOutputCore()
	{
		ElvaRo.Licensing.CustomWeakEventManager.AddListener(this);
	}

	/// <summary>
	/// Sets isStopped so that a running playback thread leaves its loop, and detaches the event
	/// handlers.
	/// </summary>
	~AudioOutputCore()
	{
		ElvaRo.Licensing.CustomWeakEventManager.RemoveListener(this);
		this.Started = null;
		this.Stopped = null;
		this.isStopped = true;
	}

	bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, System.EventArgs e)
	{
		// Data1 becomes the licenseState that CheckLicense hands back when it skips revalidation.
		ElvaRo.Licensing.CustomDataEventArgs customDataEventArgs = e as ElvaRo.Licensing.CustomDataEventArgs;
		object lockObject = this.licenseLock;
		Monitor.Enter(lockObject);
		try
		{
			this.licenseStatus = customDataEventArgs.Data1;
		}
		finally
		{
			Monitor.Exit(lockObject);
		}
		return true;
	}

	/// <summary>
	/// Expects samples[channel][frame] with values already scaled to the integer range of the
	/// output format: 0..255 for 8 bit, -32768..32767 for 16 bit. Only channels 0 and 1 are read. A
	/// null or empty outer array does nothing.
	/// </summary>
	internal void Output(double[][] samples, object licenseOwner)
	{
		object owner = licenseOwner;
		if (samples != null && samples.Length != 0)
		{
			int licenseState;
			this.CheckLicense(owner, out licenseState);
			// On a failed check, a positive state or a cleared flag byte, the input is swapped for
			// zeroed arrays of the same shape. Playback continues, but it plays silence.
			if (!this.isLicensed || licenseState > 0 || this.licenseData[AudioOutputCore.LicenseFlagIndex] == 0)
			{
				int channelCount = samples.Length;
				int sampleCount = samples[0].Length;
				samples = new double[channelCount][];
				for (int i = 0; i < channelCount; i++)
				{
					samples[i] = new double[sampleCount];
				}
			}
			if (!this.isEnabled)
			{
				return;
			}
			object lockObject = this.bufferLock;
			Monitor.Enter(lockObject);
			try
			{
				// While stopped, pushed data is discarded rather than left to pile up.
				if (this.isStopped)
				{
					this.bufferedSampleCount = 0;
				}
				else
				{
					if (this.playbackThread == null)
					{
						// The buffer is built through the dispatcher because InitializeBuffer
						// needs the main window handle for the cooperative level. The thread
						// starts even when initialization fails; it then finds isStopped set and
						// shuts down at once.
						this.ReleaseBuffers();
						bool initialized = true;
						base.Dispatcher.Invoke(new ElvaRo.WPF.SignalProcessing.Action(() => { initialized = this.InitializeBuffer(); }), new object[0]);
						this.isStopped = !initialized;
						this.playbackThread = new Thread(new ThreadStart(this.PlaybackThreadProc));
						this.playbackThread.Name = rrtza.idezd(32230);
						this.playbackThread.Start();
						if (this.isStopped)
						{
							return;
						}
					}
					int frameCount = samples[0].Length;
					double value = 0.0;
					int writeIndex = this.bufferedSampleCount;
					// Each value is clamped to the format range and rounded half away from zero by
					// offsetting 0.5 before the cast truncates. For example, 3.6 gives 4 and -3.6
					// gives -4. In stereo, left and right are interleaved as L,R,L,R.
					if (this.bitsPerSample == 8)
					{
						int i = 0;
						while (i < frameCount)
						{
							value = samples[0][i];
							if (value > (double)this.maxSampleValue)
							{
								this.sampleBuffer8[writeIndex] = (byte)this.maxSampleValue;
							}
							else if (value < (double)this.minSampleValue)
							{
								this.sampleBuffer8[writeIndex] = (byte)this.minSampleValue;
							}
							else if (value > 0.0)
							{
								this.sampleBuffer8[writeIndex] = (byte)(value + 0.5);
							}
							else
							{
								this.sampleBuffer8[writeIndex] = (byte)(value - 0.5);
							}
							writeIndex++;
							if (this.isStereo)
							{
								value = samples[1][i];
								if (value > (double)this.maxSampleValue)
								{
									this.sampleBuffer8[writeIndex] = (byte)this.maxSampleValue;
								}
								else if (value < (double)this.minSampleValue)
								{
									this.sampleBuffer8[writeIndex] = (byte)this.minSampleValue;
								}
								else if (value > 0.0)
								{
									this.sampleBuffer8[writeIndex] = (byte)(value + 0.5);
								}
								else
								{
									this.sampleBuffer8[writeIndex] = (byte)(value - 0.5);
								}
								writeIndex++;
							}
							i++;
						}
					}
					else
					{
						int i = 0;
						while (i < frameCount)
						{
							value = samples[0][i];
							if (value > (double)this.maxSampleValue)
							{
								this.sampleBuffer16[writeIndex] = (short)this.maxSampleValue;
							}
							else if (value < (double)this.minSampleValue)
							{
								this.sampleBuffer16[writeIndex] = (short)this.minSampleValue;
							}
							else if (value > 0.0)
							{
								this.sampleBuffer16[writeIndex] = (short)(value + 0.5);
							}
							else
							{
								this.sampleBuffer16[writeIndex] = (short)(value - 0.5);
							}
							writeIndex++;
							if (this.isStereo)
							{
								value = samples[1][i];
								if (value > (double)this.maxSampleValue)
								{
									this.sampleBuffer16[writeIndex] = (short)this.maxSampleValue;
								}
								else if (value < (double)this.minSampleValue)
								{
									this.sampleBuffer16[writeIndex] = (short)this.minSampleValue;
								}
								else if (value > 0.0)
								{
									this.sampleBuffer16[writeIndex] = (short)(value + 0.5);
								}
								else
								{
									this.sampleBuffer16[writeIndex] = (short)(value - 0.5);
								}
								writeIndex++;
							}
							i++;
						}
					}
					if (this.isStereo)
					{
						// A stereo frame adds two values. For example, 1024 frames add 2048.
						this.bufferedSampleCount += frameCount * 2;
					}
					else
					{
						this.bufferedSampleCount += frameCount;
					}
				}
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}
	}

	/// <summary>
	/// Returns false and leaves everything null when no device is set or any DirectSound call
	/// throws. The caller then marks the output as stopped.
	/// </summary>
	private bool InitializeBuffer()
	{
		this.sampleBuffer8 = null;
		this.sampleBuffer16 = null;
		this.directSound = null;
		this.bufferedSampleCount = 0;
		this.soundBuffer = null;
		if (this.device == null)
		{
			return false;
		}
		if (this.bitsPerSample == 8)
		{
			this.maxSampleValue = 255;
			this.minSampleValue = 0;
			this.bytesPerSample = 1;
		}
		else
		{
			this.bitsPerSample = 16;
			this.maxSampleValue = 32767;
			this.minSampleValue = -32768;
			this.bytesPerSample = 2;
		}
		try
		{
			IntPtr windowHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
			SharpDX.DirectSound.DirectSound newDirectSound = new SharpDX.DirectSound.DirectSound(this.device.DriverGuid);
			newDirectSound.SetCooperativeLevel(windowHandle, CooperativeLevel.Priority);
			int channels = (this.isStereo ? 2 : 1);
			int blockAlign = channels * this.bitsPerSample / 8;
			int averageBytesPerSecond = blockAlign * this.samplingFrequency;
			// Builds a PCM format. For example, 44100 Hz stereo 16 bit gives blockAlign 4 and
			// 176400 bytes per second.
			WaveFormat format = WaveFormat.CreateCustomFormat(WaveFormatEncoding.Pcm, this.samplingFrequency, channels, averageBytesPerSecond, blockAlign, this.bitsPerSample);
			SoundBufferDescription soundBufferDescription = new SoundBufferDescription();
			soundBufferDescription.Format = format;
			soundBufferDescription.Flags = BufferFlags.GlobalFocus | BufferFlags.ControlVolume | BufferFlags.ControlPan;
			// The hardware ring holds two seconds of audio: 352800 bytes in the example above.
			soundBufferDescription.BufferBytes = format.AverageBytesPerSecond * 2;
			if (this.bitsPerSample == 8)
			{
				this.sampleBuffer8 = new byte[soundBufferDescription.BufferBytes * 2];
				this.sampleBuffer16 = null;
			}
			else
			{
				this.sampleBuffer8 = null;
				// Staging arrays are sized from the byte count. They hold BufferBytes shorts, or
				// twice BufferBytes bytes, which gives Output room beyond one ring's worth.
				this.sampleBuffer16 = new short[soundBufferDescription.BufferBytes];
			}
			this.directSound = newDirectSound;
			this.soundBuffer = new SecondarySoundBuffer(newDirectSound, soundBufferDescription);
			// Zero-fills the whole ring before playback starts.
			byte[] silence = new byte[soundBufferDescription.BufferBytes];
			this.soundBuffer.Write<byte>(silence, 0, LockFlags.None);
		}
		catch
		{
			this.sampleBuffer8 = null;
			this.sampleBuffer16 = null;
			this.directSound = null;
			this.soundBuffer = null;
			this.maxSampleValue = 0;
			this.minSampleValue = 0;
			this.bytesPerSample = 0;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Revalidates only until a license is found or after SetDeploymentKey raises the shared flag.
	/// Otherwise it returns the cached result and the last stored status.
	/// </summary>
	internal bool CheckLicense(object owner, out int licenseState)
	{
		licenseState = this.licenseStatus;
		if (!this.isLicensed || AudioOutputCore.deploymentKeyChanged)
		{
			bool designtimeLicense = System.ComponentModel.LicenseManager.UsageMode == LicenseUsageMode.Designtime;
			CustomLicense customLicense = null;
			// Any failure here, such as a missing resource, leaves customLicense null, which makes
			// isLicensed false.
			try
			{
				string name = SignalToolsUtils.ResourcePrefix + rrtza.idezd(32726);
				byte[] licenseBytes;
				using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
				{
					using (BinaryReader binaryReader = new BinaryReader(manifestResourceStream))
					{
						licenseBytes = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
					}
				}
				DateTime expiration;
				customLicense = ElvaRo.Licensing.LicenseChecker.Validate(owner.GetType(), new ElvaRo.Licensing.LicenseInstance(owner, AudioOutputCore.deploymentKey, designtimeLicense), licenseBytes, out licenseState, out expiration, ref this.licenseData, null, false);
				object lockObject = this.licenseLock;
				Monitor.Enter(lockObject);
				try
				{
					this.licenseStatus = licenseState;
				}
				finally
				{
					Monitor.Exit(lockObject);
				}
			}
			catch
			{
			}
			// The flag is static, so the first instance to check clears it for every instance.
			AudioOutputCore.deploymentKeyChanged = false;
			this.isLicensed = customLicense != null;
		}
		return this.isLicensed;
	}

	/// <summary>
	/// Runs on its own thread. Started and Stopped are raised on this thread, not on the UI thread.
	/// </summary>
	private void PlaybackThreadProc()
	{
		if (this.Started != null)
		{
			this.Started(new ElvaRo.WPF.SignalProcessing.StartedEventArgs(this.samplingFrequency, this.bitsPerSample, this.isStereo ? 2 : 1));
		}
		int blockSize = 0;
		int writePosition = 0;
		int copiedCount = 0;
		Array copyBuffer = null;
		int currentVolume = 0;
		int currentPan = 0;
		if (!this.isStopped)
		{
			// A block is a tenth of the ring, counted in sample values. For example, 352800 / 10 /
			// 2 = 17640 shorts, which is 0.2 s of 44.1 kHz stereo audio.
			blockSize = this.soundBuffer.Capabilities.BufferBytes / 10 / this.bytesPerSample;
			writePosition = 0;
			copiedCount = 0;
			copyBuffer = ((this.bitsPerSample == 8) ? ((Array)(new byte[blockSize * 2])) : ((Array)(new short[blockSize * 2])));
		}
		// Waits until one full block is staged so that looping playback starts with data ahead of
		// it.
		while (!this.isStopped && this.bufferedSampleCount < blockSize)
		{
			Thread.Sleep(1);
		}
		if (!this.isStopped)
		{
			// Staged data is copied out under the lock and written to DirectSound after the lock
			// is released, so Output is not blocked by buffer writes.
			object lockObject = this.bufferLock;
			Monitor.Enter(lockObject);
			try
			{
				if (this.bitsPerSample == 8)
				{
					if (copyBuffer.Length < this.bufferedSampleCount)
					{
						copyBuffer = new byte[this.bufferedSampleCount];
					}
					Array.Copy(this.sampleBuffer8, copyBuffer, this.bufferedSampleCount);
				}
				else
				{
					if (copyBuffer.Length < this.bufferedSampleCount)
					{
						copyBuffer = new short[this.bufferedSampleCount];
					}
					Array.Copy(this.sampleBuffer16, copyBuffer, this.bufferedSampleCount);
				}
				copiedCount = this.bufferedSampleCount;
				this.bufferedSampleCount = 0;
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
			if (this.bitsPerSample == 8)
			{
				this.soundBuffer.Write<byte>(copyBuffer as byte[], 0, copiedCount, writePosition, LockFlags.None);
			}
			else
			{
				this.soundBuffer.Write<short>(copyBuffer as short[], 0, copiedCount, writePosition, LockFlags.None);
			}
			// Sets the next write offset just past the primed data and records the volume and pan
			// now in effect.
			writePosition = copiedCount * this.bytesPerSample % this.soundBuffer.Capabilities.BufferBytes;
			currentVolume = this.soundBuffer.Volume;
			currentPan = this.soundBuffer.Pan;
			this.soundBuffer.Play(0, PlayFlags.Looping);
		}
		while (!this.isStopped)
		{
			// After priming, data moves whenever half a block is staged: 8820 values in the
			// example above.
			if (this.bufferedSampleCount >= blockSize * 0.5)
			{
				object lockObject = this.bufferLock;
				Monitor.Enter(lockObject);
				try
				{
					if (this.bitsPerSample == 8)
					{
						if (copyBuffer.Length < this.bufferedSampleCount)
						{
							copyBuffer = new byte[this.bufferedSampleCount];
						}
						Array.Copy(this.sampleBuffer8, copyBuffer, this.bufferedSampleCount);
					}
					else
					{
						if (copyBuffer.Length < this.bufferedSampleCount)
						{
							copyBuffer = new short[this.bufferedSampleCount];
						}
						Array.Copy(this.sampleBuffer16, copyBuffer, this.bufferedSampleCount);
					}
					copiedCount = this.bufferedSampleCount;
					this.bufferedSampleCount = 0;
				}
				finally
				{
					Monitor.Exit(lockObject);
				}
				// Volume and pan from directSoundVolume and directSoundPan are applied only here,
				// when they differ from the values last set.
				if (this.directSoundPan != currentPan)
				{
					currentPan = this.directSoundPan;
					this.soundBuffer.Pan = currentPan;
				}
				if (this.directSoundVolume != currentVolume)
				{
					currentVolume = this.directSoundVolume;
					this.soundBuffer.Volume = currentVolume;
				}
				DataStream secondPart = null;
				DataStream firstPart = null;
				bool locked = true;
				try
				{
					// Lock returns a second part when the region wraps past the end of the ring.
					// For a lost buffer, one restore and relock is tried. If locking still fails,
					// the chunk is dropped, because the staging count was already reset.
					firstPart = this.soundBuffer.Lock(writePosition, copiedCount * this.bytesPerSample, LockFlags.None, out secondPart);
				}
				catch (SharpDXException)
				{
					if ((this.soundBuffer.Status & (int)BufferStatus.BufferLost) == (int)BufferStatus.BufferLost)
					{
						try
						{
							this.soundBuffer.Restore();
							firstPart = this.soundBuffer.Lock(writePosition, copiedCount * this.bytesPerSample, LockFlags.None, out secondPart);
						}
						catch
						{
							locked = false;
						}
					}
					else
					{
						locked = false;
					}
				}
				catch (Exception)
				{
					locked = false;
				}
				if (locked)
				{
					if (secondPart == null)
					{
						if (this.bitsPerSample == 8)
						{
							firstPart.WriteRange<byte>(copyBuffer as byte[], 0, copiedCount);
						}
						else
						{
							firstPart.WriteRange<short>(copyBuffer as short[], 0, copiedCount);
						}
					}
					else
					{
						// Splits the copy at the wrap point. For example, at offset 350000 with
						// 17640 shorts (35280 bytes), 1400 shorts go to the end of the ring and
						// 16240 go to its start.
						int firstCount = (int)firstPart.Length / this.bytesPerSample;
						int secondCount = (int)secondPart.Length / this.bytesPerSample;
						if (this.bitsPerSample == 8)
						{
							firstPart.WriteRange<byte>(copyBuffer as byte[], 0, firstCount);
							secondPart.WriteRange<byte>(copyBuffer as byte[], firstCount, secondCount);
						}
						else
						{
							firstPart.WriteRange<short>(copyBuffer as short[], 0, firstCount);
							secondPart.WriteRange<short>(copyBuffer as short[], firstCount, secondCount);
						}
					}
					// Continuing the example, (350000 + 35280) % 352800 = 32480.
					writePosition = (writePosition + copiedCount * this.bytesPerSample) % this.soundBuffer.Capabilities.BufferBytes;
					this.soundBuffer.Unlock(firstPart, secondPart);
				}
			}
			Thread.Sleep(1);
		}
		this.ReleaseBuffers();
		// Clearing the thread reference lets the next Output call build a new buffer and start a
		// new thread.
		this.playbackThread = null;
		if (this.Stopped != null)
		{
			this.Stopped();
		}
	}

	/// <summary>
	/// Stops and disposes the buffer before the device. A throw from either still nulls the field,
	/// so later calls start clean.
	/// </summary>
	private void ReleaseBuffers()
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
			if (this.directSound != null)
			{
				this.directSound.Dispose();
				this.directSound = null;
			}
		}
		catch
		{
			this.directSound = null;
		}
	}

	/// <summary>
	/// Squares the pan and keeps its sign. For example, 50 gives 2500 and -100 gives -10000. The
	/// range of the result depends on what the caller passes.
	/// </summary>
	internal static int ToDirectSoundPan(int pan)
	{
		int result = 0;
		if (pan < 0)
		{
			result = -(pan * pan);
		}
		else if (pan > 0)
		{
			result = pan * pan;
		}
		return result;
	}

	/// <summary>
	/// Converts a percentage to hundredths of a decibel: 20 dB × log10(volume / 100) × 100, then
	/// minus 0.5 before truncating. For example, 100 gives 0, 50 gives -602, and 0 or less gives
	/// -10000.
	/// </summary>
	internal static int ToDirectSoundVolume(int volume)
	{
		int result = -10000;
		if (volume > 0)
		{
			result = (int)(2000.0 * Math.Log10((double)volume / 100.0) - 0.5);
		}
		return result;
	}

	/// <summary>
	/// Accepts null or empty keys without checking, and rejects any other key that fails
	/// IsDeployable. The change is picked up by the next CheckLicense call.
	/// </summary>
	public static void SetDeploymentKey(string key)
	{
		object lockObject = AudioOutputCore.deploymentKeyLock;
		Monitor.Enter(lockObject);
		try
		{
			if (!string.IsNullOrEmpty(key) && !ElvaRo.Licensing.LicenseChecker.IsDeployable(key))
			{
				throw new ArgumentException(rrtza.idezd(32456));
			}
			AudioOutputCore.deploymentKey = key;
			AudioOutputCore.deploymentKeyChanged = true;
		}
		finally
		{
			Monitor.Exit(lockObject);
		}
	}

	/// <summary>
	/// DirectX initialization runs once per process, before any instance is used.
	/// </summary>
	static AudioOutputCore()
	{
		string errorMessage;
		AudioOutputCore.directXInitialized = ElvaRo.DirectXInit.InitDirectX(out errorMessage, ElvaRo.DirectXInit.DxVersion.DX12OrCache);
	}
}

/*
 * Turns caller-supplied double samples into DirectSound playback. AddSamples clamps and rounds
 * samples into a staging array under _buffLocker. On first use it creates the device on the UI
 * thread and starts StreamWrite on a new thread. StreamWrite primes a looping secondary buffer
 * once enough data has arrived, then keeps draining the staging array into that ring buffer,
 * applying volume and pan changes between chunks. Setting _needDisposeSound ends the loop, which
 * disposes the device, clears the thread reference and raises Stopped.
 */
using System;
using System.Runtime.CompilerServices;
using ElvaRo.WinForms;

namespace ElvaRo.WinForms.SignalProcessing
{
    public sealed partial class AudioOutput : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Reached through the weak event aggregator subscription made in the constructor; stores
        /// args.Data1, which AddSamples later reads through HandleLicense.
        /// </summary>
        private void HandleLicenseChanged(object sender, ElvaRo.Licensing.CustomDataEventArgs args)
        {
            lock (_licenseInitLocker)
            {
                _percentOfFuncionality = args.Data1;
            }
        }

        /// <summary>
        /// Send audio samples to the output. Output must be enabled.
        /// Samples are expected to be in range [-32768; 32767] for 16 bit and [0; 255] for 8 bit.
        /// Samples that are out of this range are limeted to minimum and maximum values.
        /// </summary>
        /// <param name="samples"></param>
        public void AddSamples(double[][] samples)
        {
            object sender = this;
            if (samples == null || samples.Length == 0)
                return;

            //No license.
            int pof;
            // HandleLicense revalidates only when the instance is unlicensed or the deployment key
            // has changed; otherwise it returns the cached result.
            HandleLicense(sender, out pof);
            // When the check fails, pof is positive, or that byte of the key buffer is zero, the
            // input is replaced by zero-filled arrays of the same channel count and length.
            // Playback then goes on with a flat line, and the caller's own arrays are left
            // untouched.
            if (!_isLicensed || pof > 0 || _deploymentRedistributionKey[7] == 0)
            {
                //Clear the data so we only get flat line.
                // Keep the buffers otherwise the application would fail somewhere else.
                int n = samples.Length;
                int l = samples[0].Length;
                samples = new double[n][];
                for (int i = 0; i < n; i++)
                {
                    samples[i] = new double[l];
                }
            }

            // The licence check runs even while output is disabled; disabled calls are dropped
            // only after it.
            if (!_isOutputEnabled)
                return;

            //Offered in users own thread.
            lock (_buffLocker)
            {
                // Output is stopping or not yet started, so pending samples are thrown away and
                // not played on a later restart.
                if (_needDisposeSound)
                {
                    _countBytes = 0;
                    return;
                }

                //Create output device if needed.
                if (_streamWriteThread == null)
                {
                    DisposeOutputDevice();
                    bool isCreated = true;
                    // InitializeOutputDevice reads the main form's handle and creates DirectSound
                    // objects, so it runs on the control's UI thread. AddSamples blocks here until
                    // it finishes, still holding _buffLocker.
                    base.Invoke(new Action(() => isCreated = InitializeOutputDevice()));

                    _needDisposeSound = !isCreated;
                    // The thread is started even when creation failed. With _needDisposeSound
                    // already true, it skips playback, disposes, clears _streamWriteThread and
                    // raises Stopped. Creation is retried only after output is enabled again.
                    _streamWriteThread = new System.Threading.Thread(StreamWrite);
                    _streamWriteThread.Name = "Audio Output Steeam Write";
                    _streamWriteThread.Start();
                    if (_needDisposeSound)
                        return;
                }

                // The length of channel 0 sets the frame count, so in stereo samples[1] must be at
                // least that long. b starts after the samples already waiting.
                int nSamples = samples[0].Length;
                double nextSample = 0;
                int b = _countBytes;

                if (_bitsPerSample == 8)
                {
                    for (int n = 0; n < nSamples; n++)
                    {
                        nextSample = samples[0][n];
                        // Values beyond _maxVal or _minVal are clamped; the rest round half away
                        // from zero, e.g. 2.5 becomes 3, -2.5 becomes -3 and 1.4 becomes 1.
                        if (nextSample > _maxVal)
                            _buffByte[b] = (byte)_maxVal;
                        else if (nextSample < _minVal)
                            _buffByte[b] = (byte)_minVal;
                        else if (nextSample > 0)
                            _buffByte[b] = (byte)(nextSample + 0.5);
                        else
                            _buffByte[b] = (byte)(nextSample - 0.5);
                        b++;

                        // Stereo frames are interleaved left then right, the layout PCM expects.
                        if (IsStereo)
                        {
                            nextSample = samples[1][n];
                            if (nextSample > _maxVal)
                                _buffByte[b] = (byte)_maxVal;
                            else if (nextSample < _minVal)
                                _buffByte[b] = (byte)_minVal;
                            else if (nextSample > 0)
                                _buffByte[b] = (byte)(nextSample + 0.5);
                            else
                                _buffByte[b] = (byte)(nextSample - 0.5);
                            b++;
                        }
                    }
                }
                else
                {
                    for (int n = 0; n < nSamples; n++)
                    {
                        nextSample = samples[0][n];
                        if (nextSample > _maxVal)
                            _buffShort[b] = (short)_maxVal;
                        else if (nextSample < _minVal)
                            _buffShort[b] = (short)_minVal;
                        else if (nextSample > 0)
                            _buffShort[b] = (short)(nextSample + 0.5);
                        else
                            _buffShort[b] = (short)(nextSample - 0.5);
                        b++;

                        if (IsStereo)
                        {
                            nextSample = samples[1][n];
                            if (nextSample > _maxVal)
                                _buffShort[b] = (short)_maxVal;
                            else if (nextSample < _minVal)
                                _buffShort[b] = (short)_minVal;
                            else if (nextSample > 0)
                                _buffShort[b] = (short)(nextSample + 0.5);
                            else
                                _buffShort[b] = (short)(nextSample - 0.5);
                            b++;
                        }
                    }
                }

                // The count grows by elements written: 1000 stereo frames add 2000.
                if (IsStereo)
                {
                    _countBytes += nSamples * 2;
                }
                else
                {
                    _countBytes += nSamples;
                }
            }
        }

        /// <summary>
        /// Resets all device state, then sets clamp limits and element size for the format and
        /// builds a secondary buffer of two seconds. Returns false with the fields left null when
        /// no device is chosen or any step throws.
        /// </summary>
        private bool InitializeOutputDevice()
        {
            _buffByte = null;
            _buffShort = null;
            _outputDevice = null;
            _countBytes = 0;
            _outputSound = null;

            if (_playbackDevice == null)
                return false;

            if (_bitsPerSample == 8)
            {
                _maxVal = 255;
                _minVal = 0;
                _byteMultiplier = 1;
            }
            else
            {
                // Any bit depth other than 8 is forced to 16 here.
                _bitsPerSample = MAX_BITS_PER_SAMPLE;
                _maxVal = 32767;
                _minVal = -32768;
                _byteMultiplier = 2;
            }

            try
            {
                // Uses the first open form's window for the cooperative level. If no form is open
                // this throws and the method returns false.
                IntPtr handle = System.Windows.Forms.Application.OpenForms[0].Handle;
                var device = new SharpDX.DirectSound.DirectSound(_playbackDevice.DriverGuid);
                device.SetCooperativeLevel(handle, SharpDX.DirectSound.CooperativeLevel.Priority);

                // Example: 44100 Hz stereo 16-bit gives 4 bytes per block and 176400 bytes per
                // second.
                int channels = IsStereo ? 2 : 1;
                int bytesPerBlock = channels * _bitsPerSample / 8;
                int bytesPerSecond = bytesPerBlock * SamplesPerSecond;
                SharpDX.Multimedia.WaveFormat waveFormat = SharpDX.Multimedia.WaveFormat.CreateCustomFormat(
                    SharpDX.Multimedia.WaveFormatEncoding.Pcm, SamplesPerSecond, channels, bytesPerSecond, bytesPerBlock, _bitsPerSample);

                // BufferBytes is two seconds of audio, 352800 bytes in the example. The volume and
                // pan flags are what let StreamWrite set Volume and Pan.
                var soundDescription = new SharpDX.DirectSound.SoundBufferDescription()
                {
                    Format = waveFormat,
                    Flags =
                          SharpDX.DirectSound.BufferFlags.GlobalFocus
                          | SharpDX.DirectSound.BufferFlags.ControlVolume
                          | SharpDX.DirectSound.BufferFlags.ControlPan,
                    BufferBytes = waveFormat.AverageBytesPerSecond * 2
                };

                // The staging array covers twice the buffer's duration, four seconds either way:
                // 352800 shorts (705600 bytes) for 16-bit, or BufferBytes*2 bytes for 8-bit.
                if (_bitsPerSample == 8)
                {
                    _buffByte = new byte[soundDescription.BufferBytes * 2];
                    _buffShort = null;
                }
                else
                {
                    _buffByte = null;
                    _buffShort = new short[soundDescription.BufferBytes];
                }
                _outputDevice = device;


                _outputSound = new SharpDX.DirectSound.SecondarySoundBuffer(device, soundDescription);

                // Zero-fills the whole ring before playback starts looping over parts not yet
                // written.
                var nullBytes = new byte[soundDescription.BufferBytes];
                _outputSound.Write(nullBytes, 0, SharpDX.DirectSound.LockFlags.None);
            }
            catch
            {
                // Any failure rolls every field back, so later code sees no half-built device.
                _buffByte = null;
                _buffShort = null;
                _outputDevice = null;
                _outputSound = null;
                _maxVal = 0;
                _minVal = 0;
                _byteMultiplier = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the cached licence state, revalidating first when the instance is unlicensed or
        /// SetDeploymentKey raised the shared change flag. The out value starts as the last stored
        /// figure and is replaced by Validate's result when revalidating.
        /// </summary>
        internal bool HandleLicense(object sender, out int percentOfFuncionality)
        {
            percentOfFuncionality = _percentOfFuncionality;

            if (!_isLicensed || _redistributionKeyChanged)
            {
                bool isDesignTime = System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime;
                Licensing.CustomLicense license = null;
                try
                {
                    // Reads the licence data embedded as an assembly resource and passes it to the
                    // validator together with the current deployment key.
                    var assemblyToolName = InternalUtils.ResourcePrefix + "sigproc.lic";
                    byte[] serverReferenceC = null;
                    using (var strm = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(assemblyToolName))
                    {
                        using (var rd = new System.IO.BinaryReader(strm))
                        {
                            serverReferenceC = rd.ReadBytes((int)rd.BaseStream.Length);
                        }
                    }
                    // Validate may replace _deploymentRedistributionKey through the ref argument.
                    // Its figure is stored under _licenseInitLocker, the lock HandleLicenseChanged
                    // also uses.
                    license = ElvaRo.Licensing.LicenseChecker.Validate(sender.GetType(), new Licensing.LicenseInstance(sender, _deploymentKey, isDesignTime),
                        serverReferenceC, out percentOfFuncionality, out DateTime licenseTime, ref _deploymentRedistributionKey, null, false);

                    lock (_licenseInitLocker)
                    {
                        _percentOfFuncionality = percentOfFuncionality;
                    }
                }
                catch
                {
                }
                // Any exception is swallowed and leaves license null, so a failure counts as
                // unlicensed. The change flag is static, so whichever instance revalidates first
                // clears it.
                _redistributionKeyChanged = false;
                _isLicensed = license != null;
            }
            return _isLicensed;
        }

        /// <summary>
        /// Runs on the thread AddSamples starts. It raises Started, waits for a first chunk, writes
        /// it at offset 0 and starts looping playback. It then tops up the ring in smaller chunks
        /// until _needDisposeSound is set, and finally tears down and raises Stopped.
        /// </summary>
        private void StreamWrite()
        {
            InternalUtils.InvokeHandlers(this, false, Started, new object[] { new StartedEventArgs(_samplesPerSecond, _bitsPerSample, IsStereo ? 2 : 1) });

            int outSampleCount = 0;
            int write = 0;
            int read = 0;
            System.Array arr = null;
            int vol = 0;
            int bal = 0;

            if (!_needDisposeSound)
            {
                // One tenth of the buffer, counted in elements: 352800 / 10 / 2 = 17640 shorts,
                // which is 0.2 s of 44100 Hz stereo.
                outSampleCount = _outputSound.Capabilities.BufferBytes / 10 / _byteMultiplier;

                write = 0;
                read = 0;
                if (_bitsPerSample == 8)
                {
                    // Scratch array sized for two such chunks; it grows later if more data is
                    // waiting.
                    arr = new byte[outSampleCount * 2];
                }
                else
                {
                    arr = new short[outSampleCount * 2];
                }
                // Polls every millisecond until the first chunk is staged or output is stopped.
                while (!_needDisposeSound)
                {
                    if (_countBytes >= outSampleCount)
                        break;

                    System.Threading.Thread.Sleep(1);
                }
            }

            // Copies the staged data out under the lock and resets the count, so AddSamples can
            // keep filling while this thread writes to DirectSound without the lock.
            if (!_needDisposeSound)
            {
                lock (_buffLocker)
                {
                    if (_bitsPerSample == 8)
                    {
                        if (arr.Length < _countBytes)
                            arr = new byte[_countBytes];
                        System.Array.Copy(_buffByte, arr, _countBytes);
                    }
                    else
                    {
                        if (arr.Length < _countBytes)
                            arr = new short[_countBytes];
                        System.Array.Copy(_buffShort, arr, _countBytes);
                    }
                    read = _countBytes;
                    _countBytes = 0;
                }

                //Write
                if (_bitsPerSample == 8)
                {
                    _outputSound.Write(arr as byte[], 0, read, write, SharpDX.DirectSound.LockFlags.None);
                }
                else
                {
                    _outputSound.Write(arr as short[], 0, read, write, SharpDX.DirectSound.LockFlags.None);
                }
                // Next write offset in bytes, wrapped to the ring size: 17640 shorts give 35280
                // bytes.
                write = read * _byteMultiplier % _outputSound.Capabilities.BufferBytes;

                // Records the buffer's current volume and pan, so the loop sets them only when the
                // user's values differ.
                vol = _outputSound.Volume;
                bal = _outputSound.Pan;

                //Play
                _outputSound.Play(0, SharpDX.DirectSound.PlayFlags.Looping);
            }

            // Each pass writes once at least half a first chunk is staged (8820 elements, 0.1 s in
            // the example), then sleeps 1 ms.
            while (!_needDisposeSound)
            {
                //Request data.
                if (_countBytes >= outSampleCount * 0.5)
                {
                    lock (_buffLocker)
                    {
                        if (_bitsPerSample == 8)
                        {
                            if (arr.Length < _countBytes)
                                arr = new byte[_countBytes];
                            System.Array.Copy(_buffByte, arr, _countBytes);
                        }
                        else
                        {
                            if (arr.Length < _countBytes)
                                arr = new short[_countBytes];
                            System.Array.Copy(_buffShort, arr, _countBytes);
                        }
                        read = _countBytes;
                        _countBytes = 0;
                    }

                    // Volume and pan are applied only between chunks, so a slider change takes
                    // effect with the next write.
                    if (_pan != bal)
                    {
                        bal = _pan;
                        _outputSound.Pan = bal;
                    }

                    if (_volume != vol)
                    {
                        vol = _volume;
                        _outputSound.Volume = vol;
                    }

                    //Write data.
                    SharpDX.DataStream buffxA = null;
                    SharpDX.DataStream buffxB = null;
                    bool isFailed = false;

                    try
                    {
                        // Locks read*_byteMultiplier bytes starting at write. When the range wraps
                        // past the ring's end, buffxB gets the part up to the end and buffxA the
                        // part from the start.
                        buffxB = _outputSound.Lock(write, read * _byteMultiplier, SharpDX.DirectSound.LockFlags.None, out buffxA);
                    }
                    catch (SharpDX.SharpDXException)
                    {
                        // Status bit 2 marks a lost buffer, which is restored before the lock is
                        // retried once. Any other failure drops this chunk, because its data has
                        // already left the staging array.
                        if ((_outputSound.Status & 2) == 2)
                        {
                            //Buffer lost.
                            try
                            {
                                _outputSound.Restore();
                                buffxB = _outputSound.Lock(write, read * _byteMultiplier, SharpDX.DirectSound.LockFlags.None, out buffxA);
                            }
                            catch
                            {
                                isFailed = true;
                            }
                        }
                        else
                        {
                            isFailed = true;
                        }
                    }
                    catch (System.Exception)
                    {
                        isFailed = true;
                    }

                    if (!isFailed)
                    {
                        //Write
                        if (buffxA == null)
                        {
                            if (_bitsPerSample == 8)
                            {
                                buffxB.WriteRange(arr as byte[], 0, read);
                            }
                            else
                            {
                                buffxB.WriteRange(arr as short[], 0, read);
                            }
                        }
                        else
                        {
                            // Segment lengths in elements. Example: 35280 bytes locked at offset
                            // 340000 of 352800 gives buffxB 12800 bytes (6400 shorts) and buffxA
                            // 22480 bytes (11240 shorts), taken from arr[6400].
                            int r1 = (int)buffxB.Length / _byteMultiplier;
                            int r2 = (int)buffxA.Length / _byteMultiplier;
                            if (_bitsPerSample == 8)
                            {
                                buffxB.WriteRange(arr as byte[], 0, r1);
                                buffxA.WriteRange(arr as byte[], r1, r2);
                            }
                            else
                            {
                                buffxB.WriteRange(arr as short[], 0, r1);
                                buffxA.WriteRange(arr as short[], r1, r2);
                            }
                        }

                        // Advances the offset by the bytes written, with wrap: (340000 + 35280) %
                        // 352800 = 22480. A dropped chunk leaves the offset unchanged.
                        write = (write + read * _byteMultiplier) % _outputSound.Capabilities.BufferBytes;

                        _outputSound.Unlock(buffxB, buffxA);
                    }
                }

                System.Threading.Thread.Sleep(1);
            }

            // Clearing _streamWriteThread after disposal is what lets a later AddSamples call
            // build a fresh device and thread.
            DisposeOutputDevice();

            _streamWriteThread = null;

            InternalUtils.InvokeHandlers(this, false, Stopped, System.Array.Empty<object>());
        }

        /// <summary>
        /// Stops and releases the buffer, then the device, each in its own try, so a failure in one
        /// still clears both references.
        /// </summary>
        private void DisposeOutputDevice()
        {
            try
            {
                if (_outputSound != null)
                {
                    _outputSound.Stop();
                    _outputSound.Dispose();
                    _outputSound = null;
                }
            }
            catch
            {
                _outputSound = null;
            }
            try
            {
                if (_outputDevice != null)
                {
                    _outputDevice.Dispose();
                    _outputDevice = null;
                }
            }
            catch
            {
                _outputDevice = null;
            }
        }

        /// <summary>
        /// Sets deployment key by which the license will be unlocked, if license is deployable.
        /// </summary>
        public static void SetDeploymentKey(string deploymentKey)
        {
            // Shared by all instances. Null or empty clears the key; any other value must be
            // deployable, or an ArgumentException is thrown before anything changes.
            lock (_deploymentKeyLocker)
            {
                if (!string.IsNullOrEmpty(deploymentKey))
                {
                    if (!ElvaRo.Licensing.LicenseChecker.IsDeployable(deploymentKey))
                        throw new ArgumentException("Only “-Deployment” suffixed deployment keys are allowed.");
                }
                _deploymentKey = deploymentKey;
                // Makes the next HandleLicense call revalidate with the new key.
                _redistributionKeyChanged = true;
            }
        }

        /// <summary>
        /// Maps balance -100..100 to DirectSound pan -10000..10000 on a signed square curve: 50
        /// gives 2500, -30 gives -900 and 100 gives 10000.
        /// </summary>
        internal static int GetSoundLevel(int balance)
        {
            int r = 0;
            if (balance < 0)
            {
                r = -(balance * balance);
            }
            else if (balance > 0)
            {
                r = balance * balance;
            }
            return r;
        }

        /// <summary>
        /// Converts a 0..100 percentage to DirectSound attenuation in hundredths of a decibel; 0 or
        /// below gives -10000, the quietest value.
        /// </summary>
        internal static int GetSoundLevelRaw(int volume)//0-100
        {
            int pan = -10000;
            if (volume > 0)
            {
                // 20*log10 of the ratio in decibels, times 100, minus 0.5 before truncation toward
                // zero. Examples: 50 gives -602.06 - 0.5 = -602.56, truncated to -602; 100 gives
                // -0.5, truncated to 0.
                pan = (int)(2000.0 * Math.Log10(volume / 100.0) - 0.5);
            }
            return pan;
        }
    }
}

/*
 * Plays a wave file through an AudioOutput, pulling decoded samples on demand and applying gain
 * from a GainController. Open parses the header, copies its format values into properties, creates
 * the matching samples reader and a new AudioOutput, and subscribes to its events; Close removes
 * the subscriptions and disposes both. Each frame requested is read, gain-processed and has its
 * gain recorded in GainLogArray. Each completed frame adds to samplesRead, which Position turns
 * into time. Seeking, pausing and stopping reposition the reader and reset samplesRead,
 * pauseStartTime and the callback state together.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Threading;

namespace TordeZo.Media
{
    /// <summary>
    /// Media player
    /// </summary>
    public class MediaPlayer : IDisposable
    {
        /// <summary>
        /// Media player constructor
        /// </summary>
        /// <param name="windowHandle">Windows handle</param>
        /// <param name="dispatcher">Dispatcher</param>
        public MediaPlayer(IntPtr windowHandle, Dispatcher dispatcher)
        {
            this.windowHandle = windowHandle;
            agc = new GainController();
            this.dispatcher = dispatcher;
        }

        /// Audio channel count
        public int Channels
        {
            get => channels;
            private set => channels = value;
        }

        /// Bits per sample
        public int BitsPerSample
        {
            get => bitsPerSample;
            private set => bitsPerSample = value;
        }

        /// Sample rate
        public int SampleRate
        {
            get => sampleRate;
            private set => sampleRate = value;
        }

        /// Average bytes per second
        public int AverageBytesPerSecond
        {
            get => averageBytesPerSecond;
            private set => averageBytesPerSecond = value;
        }

        /// Duration from file header
        public TimeSpan Length
        {
            get => length;
            private set => length = value;
        }

        /// Block align from header
        public short BlockAlign
        {
            get => blockAlign;
            private set => blockAlign = value;
        }

        /// Comment from header
        public string Description
        {
            get => description;
            private set => description = value;
        }

        /// <summary>
        /// The file name of the current file, or null, if no file has been opened
        /// </summary>
        public string FileName => binaryReader != null ? currentFileName : null;

        /// Playing position
        public TimeSpan Position
        {
            get
            {
                if ((Player == null) || (Player.Position == -1))
                {
                    return TimeSpan.Zero;
                }

                // samplesRead counts interleaved samples, hence the division by Channels. For
                // example, 96000 samples read with Player.Position 0 at 48000 Hz stereo gives one
                // second.
                TimeSpan playingPosition = TimeSpan.FromSeconds((samplesRead + Player.Position) / (double)SampleRate / Channels);

                if (playingPosition > Length)
                {
                    return Length;
                }
                return playingPosition;
            }
            set
            {
                // A target beyond Length is ignored rather than clamped.
                if (value > Length)
                {
                    return;
                }

                if (Player == null)
                {
                    return;
                }

                bool resume = IsPlaying && !IsPaused;
                Player.Stop();
                // The reader's return value replaces samplesRead. The uncompressed reader returns
                // an interleaved count and the ADPCM reader a mono count, which both fit the
                // Channels divisor in the getter.
                samplesRead = samplesReader.SeekAndReturnSamples(value);
                pauseStartTime = value;
                // Resetting the state makes the next two frames write the lower half of
                // GainLogArray again.
                audioOutput_callBackState = 0;
                if (resume)
                {
                    Player.Play();
                }
            }
        }
    
        /// <summary>
        /// Open file
        /// </summary>
        /// <param name="fileName">Path to file to open</param>
        /// <param name="startGainLog">Gain in dB</param>
        /// <returns>Returns WaveFile if successful, null otherwise</returns>
        public WaveFile Open(string fileName, double startGainLog = 0.0)
        {
            // Set before Close, which leaves currentFileName unchanged. FileName still reports
            // null until binaryReader is assigned again.
            currentFileName = fileName;
            // Close also disposes any previous Player, so if this Open throws, Player stays null
            // and Play, Pause and Position do nothing.
            Close();
            binaryReader = new System.IO.BinaryReader(File.Open(currentFileName, FileMode.Open, FileAccess.Read, FileShare.Read));
            WaveFile waveFile = new WaveFile();
            waveFile.Parse(binaryReader);
            Channels = waveFile.Channels;
            SampleRate = waveFile.SampleRate;
            BitsPerSample = waveFile.BitsPerSample;
            Description = waveFile.Description;
            AverageBytesPerSecond = waveFile.AverageBytesPerSecond;
            Length = TimeSpan.FromSeconds(waveFile.DataLengthInSeconds());
            BlockAlign = waveFile.BlockAlign;
            samplesRead = 0;
            switch (waveFile.WaveFormat)
            {
                case WaveFormat.ImaAdpcm:
                    if (Channels != 1)
                    {
                        // The reader is released and nulled before throwing, so FileName reports
                        // null afterwards.
                        binaryReader.Dispose();
                        binaryReader = null;
                        throw new Exception("Currently only single-channel ADPCM streams are supported");
                    }
                    samplesReader = new AdpcmSamplesReader(binaryReader, waveFile.DataPosition, SampleRate, BlockAlign);
                    break;
                case WaveFormat.Uncompressed24Bit:
                case WaveFormat.Uncompressed32Bit:
                    samplesReader = new UncompressedSamplesReader(
                        binaryReader, 
                        waveFile.DataPosition, 
                        waveFile.WaveFormat, 
                        SampleRate, 
                        BlockAlign,
                        Channels);
                    break;
                default:
                    binaryReader.Dispose();
                    binaryReader = null;
                    throw new Exception("Stream format is currently not supported");
            }

            // The samples reader exists before these handlers are attached, since
            // NewFrameRequested reads from it.
            Player = new AudioOutput(windowHandle, SampleRate, Channels);
            Player.NewFrameRequested += AudioOutput_NewFrameRequested;
            Player.FramePlayingCompleted += AudioOutput_PlayFrameCompleted;
            Player.Stopped += Player_OnStopped;
            Player.AudioOutputError += AudioOutput_AudioOutputError;
            
            // The AGC runs once per interleaved sample, so its coefficient uses the interleaved
            // sample rate.
            agc.Initialize(
                (double)SampleRate * Channels, 
                startGainLog,
                waveFile.WaveFormat == WaveFormat.Uncompressed32Bit);
        
            // Holds one second of interleaved samples, with each half written by alternate frames,
            // so a frame must not exceed half this length. The initial fill lets GetGainLog return
            // the start gain before any frame is processed.
            GainLogArray = new double[SampleRate * Channels];
            for (int i = 0; i < GainLogArray.Length; i++)
            {
                GainLogArray[i] = GainLog;
            }

            audioOutput_callBackState = 0;

            return waveFile;
        }

        /// <summary>
        /// samplesRead advances only when a frame has finished playing, not when it is requested.
        /// </summary>
        private void AudioOutput_PlayFrameCompleted(object sender, PlayFrameEventArgs e)
        {
            samplesRead += e.Samples;
        }

        private void AudioOutput_AudioOutputError(object sender, AudioOutputErrorEventArgs e)
        {
            // The error is rethrown on the dispatcher thread. Without a dispatcher it is dropped.
            if (dispatcher != null)
            {
                dispatcher.BeginInvoke(new ThreadStart(() => throw new Exception(e.Description)));
            }
        }
    
        /// Process NewFrameRequest
        private void AudioOutput_NewFrameRequested(object sender, NewFrameRequestedEventArgs e)
        {
            // The reader may lower e.Samples at the end of the data, so only that many samples are
            // processed.
            samplesReader.GetSamples(e);

            for (int i = 0; i < e.Samples; i++)
            {
                // With AGC on, Process updates the gain for each sample, and with it off, Process
                // may lower the gain to keep the value at or below 1. Either way, GainLog on the
                // next line is the gain applied to this sample.
                e.Buffer[i] = (float)agc.Process(e.Buffer[i]);
                if (audioOutput_callBackState == 0 || audioOutput_callBackState == 1)
                {
                    GainLogArray[i] = GainLog;
                }
                else
                {
                    GainLogArray[i + GainLogArray.Length / 2] = GainLog;
                }
            }

            // The states run 0, 1, 2, 1, 2 and so on. The first two frames after a reset both use
            // the lower half, then frames alternate between the halves.
            if (audioOutput_callBackState == 0)
            {
                audioOutput_callBackState = 1;
            }
            else if (audioOutput_callBackState == 1)
            {
                audioOutput_callBackState = 2;
            }
            else
            {
                audioOutput_callBackState = 1;
            }
        }
    
        /// Turn on/off AGC (automatic gain control)
        public bool AutomaticGainControl
        {
            get => agc.IsEnabled();
            set => agc.SetEnabled(value);
        }
    
        /// Gain as linear value
        public double GainLin
        {
            get => agc.GetGainLinear();
            set => agc.SetGainLinear(value);
        }
    
        /// Gain dB value
        /// <remarks>
        /// https://stackoverflow.com/questions/7171256/naudio-what-is-the-correct-way-to-change-the-volume
        /// </remarks>
        public double GainLog
        {
            get => agc.GetGainLog();
            set => agc.SetGainLog(value);
        }

        /// Maximum value that can be used for gain (only for AGC)
        public double MaxGainLog => agc.GetMaxGainLog();

        /// Get current gain log level from ring buffer
        public double GetGainLog()
        {
            if ((Player == null) || (Player.Position == -1))
            {
                return GainLog;
            }
            // Player.Position indexes the gain history directly, so it must stay below one second
            // of interleaved samples.
            return GainLogArray[Player.Position];
        }

        /// <summary>
        /// Play media
        /// </summary>
        public void Play()
        {
            if (Player == null)
            {
                return;
            }
            // Playback that has reached the end restarts from the beginning.
            if (Position >= Length)
            {
                Position = TimeSpan.Zero;
            }
            else if (IsPaused)
            {
                // After a pause, the reader is seeked back to where playback stopped, because
                // Pause itself only stops the player.
                Position = pauseStartTime;
            }
            Player.Play();
            IsPaused = false;
        }

        /// <summary>
        /// Stop media
        /// </summary>
        public void Stop()
        {
            if (Player != null)
            {
                Player.Stop();
            }
            // Null-conditional because Close calls Stop even before any file has been opened.
            samplesReader?.SeekAndReturnSamples(TimeSpan.Zero);
            samplesRead = 0;
            audioOutput_callBackState = 0;
            pauseStartTime = TimeSpan.Zero;
            IsPaused = false;
        }

        /// <summary>
        /// Pause media
        /// </summary>
        public void Pause()
        {
            if (Player == null)
            {
                return;
            }
            IsPaused = true;
            // The time is captured before Player.Stop. samplesRead is then rebuilt from it so that
            // it matches the paused time.
            pauseStartTime = Position;
            Player.Stop();
            samplesRead = (long)(pauseStartTime.TotalSeconds * SampleRate * Channels);
        }

        /// Check if media is playing
        public bool IsPlaying => (Player != null) && Player.IsPlaying;

        /// Check if media is paused
        public bool IsPaused
        {
            get => isPaused;
            private set => isPaused = value;
        }
    
        /// <summary>
        /// Close media
        /// </summary>
        public void Close()
        {
            // Stopping first rewinds the current reader while its stream is still open.
            Stop();
            if (binaryReader != null)
            {
                binaryReader.Dispose();
                binaryReader = null;
                samplesReader = null;
            }
            if (Player != null)
            {
                // Handlers are detached before disposal, so these events no longer reach this
                // instance.
                Player.NewFrameRequested -= AudioOutput_NewFrameRequested;
                Player.FramePlayingCompleted -= AudioOutput_PlayFrameCompleted;
                Player.Stopped -= Player_OnStopped;
                Player.AudioOutputError -= AudioOutput_AudioOutputError;
                // Player is disposed and set to null, so Position and Play no longer reach the
                // disposed object.
                Player.Dispose();
                Player = null;
            }
        }

        /// <summary>
        /// Dispose media player
        /// </summary>
        public void Dispose()
        {
            Close();
        }
    
        /// Media ended event handler
        public EventHandler MediaEndedEvent;

        /// Pass dispatcher method when player has ended
        private void Player_OnStopped(object sender, EventArgs e)
        {
            if (MediaEndedEvent != null)
            {
                if (dispatcher != null)
                {
                    // With a dispatcher, each handler is queued separately with the original event
                    // args. Without one, all handlers run at once on the raising thread with
                    // EventArgs.Empty.
                    foreach (EventHandler handler in MediaEndedEvent.GetInvocationList())
                    {
                        dispatcher.BeginInvoke(handler, this, e);
                    }
                }
                else
                {
                    MediaEndedEvent(this, EventArgs.Empty);
                }
            }
        }
    
        private AudioOutput Player;
        private ISamplesReader samplesReader;
        private System.IO.BinaryReader binaryReader;
        /// <summary>
        /// Interleaved samples of frames that have finished playing, or the count set by the last
        /// seek or pause.
        /// </summary>
        private long samplesRead;
        private int channels;
        private int bitsPerSample;
        private int sampleRate;
        private int averageBytesPerSecond;
        private TimeSpan length;
        private short blockAlign;
        private string description;
        private readonly IntPtr windowHandle;
        private readonly Dispatcher dispatcher;
        private readonly GainController agc;
        /// <summary>
        /// 0 after a reset, then 1 or 2; it selects which half of GainLogArray the next frame
        /// writes.
        /// </summary>
        private int audioOutput_callBackState;
        private string currentFileName;
        /// <summary>
        /// Gain in dB for each sample of the most recent frames, looked up by the player's
        /// position.
        /// </summary>
        private double[] GainLogArray;
        /// <summary>
        /// The time at which Pause stopped playback; Play seeks back to it.
        /// </summary>
        private TimeSpan pauseStartTime;
        private bool isPaused;
    }

    /// <summary>
    /// NewFrameRequestedEventArgs
    /// </summary>
    public class NewFrameRequestedEventArgs : EventArgs
    {
        private int samples;
        private float[] buffer;

        /// Samples in buffer
        public int Samples
        {
            get => samples;
            set => samples = value;
        }

        /// Sample buffer
        public float[] Buffer
        {
            get => buffer;
            set => buffer = value;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public NewFrameRequestedEventArgs(int samplesRequired)
        {
            // Samples starts as the requested count and Buffer is sized to match. Readers then
            // overwrite Samples with the number actually produced, which may be smaller.
            Samples = samplesRequired;
            Buffer = new float[samplesRequired];
        }
    }

    /// <summary>
    /// PlayFrameEventArgs
    /// </summary>
    public class PlayFrameEventArgs : EventArgs
    {
        private int samples;

        /// <summary>
        /// Carries the sample count of a frame that has finished playing; MediaPlayer adds it to
        /// samplesRead.
        /// </summary>
        public PlayFrameEventArgs(int samples)
        {
            Samples = samples;
        }

        public int Samples
        {
            get => samples;
            private set => samples = value;
        }
    }

}

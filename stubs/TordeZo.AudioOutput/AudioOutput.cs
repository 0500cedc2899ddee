// Stand-in for the sound output device that TordeZo.Media's MediaPlayer plays through.
// It asks for frames at the pace a device would, plays none of them, and reports each one
// as played; no sound reaches any hardware. It is compiled into TordeZo.Media, since the
// frame event args it raises are declared there.
using System;
using System.Diagnostics;
using System.Threading;

namespace TordeZo.Media
{
    /// <summary>
    /// Playback device stand-in: takes the frames it asks for and plays none
    /// </summary>
    public class AudioOutput : IDisposable
    {
        private readonly int samplesPerSecond;
        private readonly int frameSamples;
        private Thread thread;
        private volatile bool stopRequested;
        private volatile int position = -1;

        public AudioOutput(IntPtr windowHandle, int sampleRate, int channels)
        {
            samplesPerSecond = sampleRate * channels;
            // Two frames of half a second each make the device's one-second ring.
            frameSamples = samplesPerSecond / 2;
        }

        public event EventHandler<NewFrameRequestedEventArgs> NewFrameRequested;
        public event EventHandler<PlayFrameEventArgs> FramePlayingCompleted;
        public event EventHandler Stopped;
        public event EventHandler<AudioOutputErrorEventArgs> AudioOutputError;

        /// Samples played of the current frame, or -1 when not playing
        public int Position => position;

        public bool IsPlaying => thread != null && thread.IsAlive;

        public void Play()
        {
            if (IsPlaying)
            {
                return;
            }
            stopRequested = false;
            thread = new Thread(Run) { IsBackground = true, Name = "AudioOutput stand-in" };
            thread.Start();
        }

        public void Stop()
        {
            stopRequested = true;
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
            thread = null;
            position = -1;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Run()
        {
            try
            {
                while (!stopRequested)
                {
                    var frame = new NewFrameRequestedEventArgs(frameSamples);
                    NewFrameRequested?.Invoke(this, frame);
                    if (frame.Samples <= 0)
                    {
                        break;
                    }
                    double seconds = frame.Samples / (double)samplesPerSecond;
                    Stopwatch watch = Stopwatch.StartNew();
                    position = 0;
                    while (!stopRequested && watch.Elapsed.TotalSeconds < seconds)
                    {
                        position = Math.Min(frame.Samples - 1, (int)(watch.Elapsed.TotalSeconds * samplesPerSecond));
                        Thread.Sleep(5);
                    }
                    if (stopRequested)
                    {
                        return;
                    }
                    position = 0;
                    FramePlayingCompleted?.Invoke(this, new PlayFrameEventArgs(frame.Samples));
                    if (frame.Samples < frameSamples)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                AudioOutputError?.Invoke(this, new AudioOutputErrorEventArgs(ex.Message));
                return;
            }
            if (!stopRequested)
            {
                position = -1;
                Stopped?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Error reported by the output device
    /// </summary>
    public class AudioOutputErrorEventArgs : EventArgs
    {
        public AudioOutputErrorEventArgs(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }
}

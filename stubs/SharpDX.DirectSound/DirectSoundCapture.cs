// Stand-in for SharpDX.DirectSound (not served): the capture side. It lists one device whose
// buffer fills with silence at the rate of its wave format.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using SharpDX.Multimedia;

namespace SharpDX.DirectSound
{
    public class CaptureBufferDescription
    {
        public WaveFormat Format { get; set; }
        public int BufferBytes { get; set; }
    }

    public class CaptureBufferCapabilities
    {
        public int BufferBytes { get; set; }
    }

    /// <summary>The capture device.</summary>
    public class DirectSoundCapture : IDisposable
    {
        public DirectSoundCapture(Guid driverGuid) { }

        public static List<DeviceInformation> GetDevices()
        {
            return new List<DeviceInformation> { new DeviceInformation { DriverGuid = Guid.Empty, Description = "Stand-in recording device", ModuleName = "" } };
        }

        public void Dispose() { }
    }

    /// <summary>A looping capture buffer: its position moves with the clock and it reads as silence.</summary>
    public class CaptureBuffer : IDisposable
    {
        private readonly WaveFormat _format;
        private readonly Stopwatch _clock = new Stopwatch();

        public CaptureBuffer(DirectSoundCapture capture, CaptureBufferDescription description)
        {
            _format = description.Format;
            Capabilities = new CaptureBufferCapabilities { BufferBytes = description.BufferBytes };
        }

        public CaptureBufferCapabilities Capabilities { get; }

        /// <summary>Byte offset up to which data has been captured, whole sample blocks only.</summary>
        public int CurrentRealPosition
        {
            get
            {
                long bytes = (long)(_clock.Elapsed.TotalSeconds * _format.AverageBytesPerSecond);
                bytes -= bytes % _format.BlockAlign;
                return (int)(bytes % Capabilities.BufferBytes);
            }
        }

        public void Start(bool looping) { _clock.Start(); }

        public void Stop() { _clock.Stop(); }

        /// <summary>Copies count captured values into data at startIndex: silence.</summary>
        public void Read<T>(T[] data, int startIndex, int count, int offset, LockFlags flags) where T : struct
        {
            Array.Clear(data, startIndex, count);
        }

        public void Dispose() { }
    }
}

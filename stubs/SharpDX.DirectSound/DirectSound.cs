// Stand-in for SharpDX.DirectSound (not served): the playback side. It lists one device and keeps
// what is written to its buffers; nothing is played.
using System;
using System.Collections.Generic;
using SharpDX.Multimedia;

namespace SharpDX.DirectSound
{
    /// <summary>A sound device as listed by GetDevices.</summary>
    public class DeviceInformation
    {
        public Guid DriverGuid { get; set; }
        public string Description { get; set; }
        public string ModuleName { get; set; }
    }

    public enum CooperativeLevel { Normal = 1, Priority = 2, Exclusive = 3, WritePrimary = 4 }

    [Flags]
    public enum BufferFlags { None = 0, ControlPan = 0x40, ControlVolume = 0x80, GlobalFocus = 0x8000 }

    [Flags]
    public enum LockFlags { None = 0, FromWriteCursor = 1, EntireBuffer = 2 }

    [Flags]
    public enum PlayFlags { None = 0, Looping = 1 }

    [Flags]
    public enum BufferStatus { None = 0, Playing = 1, BufferLost = 2, Looping = 4 }

    public class SoundBufferDescription
    {
        public WaveFormat Format { get; set; }
        public BufferFlags Flags { get; set; }
        public int BufferBytes { get; set; }
    }

    public class BufferCapabilities
    {
        public int BufferBytes { get; set; }
    }

    /// <summary>The playback device; it accepts a cooperative level and plays nothing.</summary>
    public class DirectSound : IDisposable
    {
        internal static readonly Guid StandInDevice = Guid.Empty;

        public DirectSound(Guid driverGuid) { }

        public static List<DeviceInformation> GetDevices()
        {
            return new List<DeviceInformation> { new DeviceInformation { DriverGuid = StandInDevice, Description = "Stand-in playback device", ModuleName = "" } };
        }

        public void SetCooperativeLevel(IntPtr windowHandle, CooperativeLevel level) { }

        public void Dispose() { }
    }

    /// <summary>A looping buffer that holds the written bytes; Play only marks it playing.</summary>
    public class SecondarySoundBuffer : IDisposable
    {
        private readonly byte[] _data;
        private DataStream _locked1, _locked2;
        private int _lockedOffset;

        public SecondarySoundBuffer(DirectSound device, SoundBufferDescription description)
        {
            _data = new byte[description.BufferBytes];
            Capabilities = new BufferCapabilities { BufferBytes = description.BufferBytes };
        }

        public BufferCapabilities Capabilities { get; }
        public int Volume { get; set; }
        public int Pan { get; set; }
        /// <summary>Bit 0: playing, bit 2: looping; bit 1 (buffer lost) is never set.</summary>
        public int Status { get; private set; }

        public void Write<T>(T[] data, int bufferOffset, LockFlags flags) where T : struct
        {
            Write(data, 0, data.Length, bufferOffset, flags);
        }

        public void Write<T>(T[] data, int startIndex, int count, int bufferOffset, LockFlags flags) where T : struct
        {
            int size = Utilities.SizeOf<T>();
            byte[] bytes = new byte[count * size];
            Buffer.BlockCopy(data, startIndex * size, bytes, 0, bytes.Length);
            for (int i = 0; i < bytes.Length; i++)
                _data[(bufferOffset + i) % _data.Length] = bytes[i];
        }

        public DataStream Lock(int offset, int sizeBytes, LockFlags flags, out DataStream secondPart)
        {
            if (sizeBytes > _data.Length)
                throw new SharpDXException(unchecked((int)0x80070057), "Lock size exceeds the buffer.");
            int first = Math.Min(sizeBytes, _data.Length - offset);
            _lockedOffset = offset;
            _locked1 = new DataStream(first, true, true);
            _locked2 = sizeBytes > first ? new DataStream(sizeBytes - first, true, true) : null;
            secondPart = _locked2;
            return _locked1;
        }

        public void Unlock(DataStream firstPart, DataStream secondPart)
        {
            int n1 = (int)firstPart.Position;
            firstPart.Position = 0;
            firstPart.Read(_data, _lockedOffset, n1);
            if (secondPart != null)
            {
                int n2 = (int)secondPart.Position;
                secondPart.Position = 0;
                secondPart.Read(_data, 0, n2);
                secondPart.Dispose();
            }
            firstPart.Dispose();
        }

        public void Play(int priority, PlayFlags flags) { Status = (int)(BufferStatus.Playing | ((flags & PlayFlags.Looping) != 0 ? BufferStatus.Looping : BufferStatus.None)); }

        public void Stop() { Status = 0; }

        public void Restore() { }

        public void Dispose() { }
    }
}

using System;
using System.IO;
using System.Text;

namespace TordeZo.Media.Tests
{
    /// Writes small wav files for the tests: fmt, an optional bext chunk, then data.
    internal static class WavBuilder
    {
        public static byte[] Build(ushort format, short channels, int sampleRate, short blockAlign, short bitsPerSample,
            byte[] data, string description = null, string date = "2026-01-01", long timeReference = 0, byte[] fmtExtra = null)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(0);
            w.Write(Encoding.ASCII.GetBytes("WAVE"));
            byte[] extra = fmtExtra ?? new byte[0];
            w.Write(Encoding.ASCII.GetBytes("fmt "));
            w.Write(16 + extra.Length);
            w.Write(format);
            w.Write(channels);
            w.Write(sampleRate);
            w.Write(sampleRate * blockAlign);
            w.Write(blockAlign);
            w.Write(bitsPerSample);
            w.Write(extra);
            if (description != null)
            {
                w.Write(Encoding.ASCII.GetBytes("bext"));
                w.Write(602 + 8);
                w.Write(Fixed(description, 256));
                w.Write(Fixed("tester", 32));
                w.Write(Fixed("", 32));
                w.Write(Fixed(date, 10));
                w.Write(Fixed("00:00:00", 8));
                w.Write(timeReference);
                w.Write((short)1);
                w.Write(new byte[64]);
                w.Write(new byte[190]);
                w.Write(Fixed("A=PCM", 8));
            }
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(data.Length);
            w.Write(data);
            w.Flush();
            byte[] bytes = ms.ToArray();
            BitConverter.GetBytes(bytes.Length - 8).CopyTo(bytes, 4);
            return bytes;
        }

        /// fmt extension of an extensible 32-bit float file
        public static byte[] FloatExtension()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write((short)22);
            w.Write((short)32);
            w.Write(4);
            w.Write(new Guid("00000003-0000-0010-8000-00aa00389b71").ToByteArray());
            return ms.ToArray();
        }

        public static byte[] Pcm24(int[] samples)
        {
            var data = new byte[samples.Length * 3];
            for (int i = 0; i < samples.Length; i++)
            {
                data[i * 3] = (byte)samples[i];
                data[i * 3 + 1] = (byte)(samples[i] >> 8);
                data[i * 3 + 2] = (byte)(samples[i] >> 16);
            }
            return data;
        }

        public static string Write(byte[] bytes)
        {
            string path = Path.Combine(Path.GetTempPath(), "tordezo-" + Guid.NewGuid().ToString("N") + ".wav");
            File.WriteAllBytes(path, bytes);
            return path;
        }

        private static byte[] Fixed(string text, int length)
        {
            var bytes = new byte[length];
            Encoding.ASCII.GetBytes(text).CopyTo(bytes, 0);
            return bytes;
        }
    }
}

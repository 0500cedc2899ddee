using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ElvaRo.WinForms.SignalProcessing;

namespace ElvaRo.WinForms.SignalProcessing.Tests
{
    /// <summary>
    /// Puts a component behind its licence gate: it sets the state that a passed check leaves,
    /// so a test runs the work that the gate guards. No key is made or checked.
    /// </summary>
    internal static class BehindGate
    {
        internal static T Filter<T>(T filter)
        {
            object routines = Field(filter, "filterRoutines");
            SetField(routines, "m_licensed", true);
            SetField(routines, "m_licenseCode", 0);
            return filter;
        }

        internal static SpectrumCalculator Spectrum(SpectrumCalculator calculator)
        {
            SetField(calculator, "m_bLicenseOk", true);
            return calculator;
        }

        private static object Field(object owner, string name) =>
            owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        private static void SetField(object owner, string name, object value) =>
            owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, value);
    }

    /// <summary>
    /// Hosts controls on a shown form and runs its message loop while a test waits.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        internal readonly Form Form = new Form { Width = 1200, Height = 600 };

        internal Host(params Control[] controls)
        {
            foreach (Control control in controls)
            {
                control.Dock = DockStyle.Top;
                Form.Controls.Add(control);
            }
            Form.Show();
            Application.DoEvents();
        }

        /// <summary>Pumps messages until the condition holds; false after the timeout.</summary>
        internal static bool Until(Func<bool> condition, int timeoutMs = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(5);
            }
            return true;
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            Application.DoEvents();
        }
    }

    /// <summary>
    /// Writes the signal files that SignalReader reads.
    /// </summary>
    internal static class SignalFiles
    {
        internal static string Wav(byte[] data, short channels, int sampleRate, short bitsPerSample, short audioFormat = 1)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                short blockAlign = (short)(channels * bitsPerSample / 8);
                writer.Write(new[] { (byte)'R', (byte)'I', (byte)'F', (byte)'F' });
                writer.Write(36 + data.Length);
                writer.Write(new[] { (byte)'W', (byte)'A', (byte)'V', (byte)'E', (byte)'f', (byte)'m', (byte)'t', (byte)' ' });
                writer.Write(16);
                writer.Write(audioFormat);
                writer.Write(channels);
                writer.Write(sampleRate);
                writer.Write(sampleRate * blockAlign);
                writer.Write(blockAlign);
                writer.Write(bitsPerSample);
                writer.Write(new[] { (byte)'d', (byte)'a', (byte)'t', (byte)'a' });
                writer.Write(data.Length);
                writer.Write(data);
            }
            return path;
        }

        internal static byte[] Pcm16(params short[] values)
        {
            byte[] data = new byte[values.Length * 2];
            Buffer.BlockCopy(values, 0, data, 0, data.Length);
            return data;
        }

        /// <summary>A .sid file: channel count, sampling frequency, then 32-bit values.</summary>
        internal static string Sid(int channels, double samplingFrequency, params int[] values)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sid");
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(channels);
                writer.Write(samplingFrequency);
                foreach (int value in values)
                    writer.Write(value);
            }
            return path;
        }

        /// <summary>The value that marks a marker of the given type in a .sid file.</summary>
        internal static int Marker(int type) => 2147483392 | type;
    }
}

using System.IO;
using System.Reflection;
using ElvaRo.WinForms.SignalProcessing;
using Xunit;

namespace ElvaRo.WinForms.SignalProcessing.Tests
{
    /// <summary>
    /// WAV and SID header parsing and sample decoding of SignalReader; ReadAllData runs behind
    /// the licence gate.
    /// </summary>
    public class ReaderRuleTests
    {
        private static SignalReader Licensed() => new SignalReader { m_bIsValid = true };

        [Fact]
        public void HeadersThatAreNotPcmOrNotReadableAreRefused()
        {
            string ok = SignalFiles.Wav(new byte[] { 1, 2, 3, 4, 5 }, 2, 8000, 16);
            string floatWav = SignalFiles.Wav(new byte[8], 1, 8000, 32, 3);
            string wav24 = SignalFiles.Wav(new byte[6], 1, 8000, 24);
            string shortSid = Path.ChangeExtension(SignalFiles.Wav(new byte[0], 1, 1, 8), ".sid");
            File.WriteAllBytes(shortSid, new byte[11]);
            string text = Path.ChangeExtension(ok, ".txt");
            File.Copy(ok, text);
            try
            {
                var reader = new SignalReader();
                Assert.Equal(SignalReader.OpenResult.OK, reader.OpenFile(ok));
                Assert.Equal(1, reader.Length); // the odd trailing byte makes no sample
                Assert.Equal(SignalReader.OpenResult.UnknownWaveFormat, reader.OpenFile(floatWav));
                Assert.Equal(SignalReader.OpenResult.UnknownWaveFormat, reader.OpenFile(wav24));
                Assert.Equal(SignalReader.OpenResult.FileNotAccessible, reader.OpenFile(shortSid));
                Assert.Equal(SignalReader.OpenResult.FileNotAccessible, reader.OpenFile(ok + ".missing.wav"));
                Assert.Equal(SignalReader.OpenResult.UnknownExtension, reader.OpenFile(text));
                Assert.Equal(ok, reader.FileName); // a failed open keeps the last good file
                Assert.Equal(SignalReader.OpenResult.LicenseError, new SignalReader().ReadAllData(ok, out _, out _, out _, out _));
            }
            finally
            {
                foreach (string f in new[] { ok, floatWav, wav24, shortSid, text })
                    File.Delete(f);
            }
        }

        [Fact]
        public void SamplesAreDecodedPerChannelAndScaledByFactor()
        {
            string wav8 = SignalFiles.Wav(new byte[] { 128, 255, 0 }, 1, 11025, 8);
            string wav16 = SignalFiles.Wav(SignalFiles.Pcm16(1, -2, 300, -32768), 2, 8000, 16);
            try
            {
                SignalReader reader = Licensed();
                Assert.Equal(SignalReader.OpenResult.OK, reader.ReadAllData(wav8, out int channels, out int rate, out double[][] samples, out _));
                Assert.Equal(1, channels);
                Assert.Equal(11025, rate);
                Assert.Equal(new[] { 0.0, 127, -128 }, samples[0]);

                reader.Factor = 0.5;
                Assert.Equal(SignalReader.OpenResult.OK, reader.ReadAllData(wav16, out channels, out _, out samples, out _));
                Assert.Equal(2, channels);
                Assert.Equal(new[] { 0.5, 150 }, samples[0]);
                Assert.Equal(new[] { -1.0, -16384 }, samples[1]);
            }
            finally
            {
                File.Delete(wav8);
                File.Delete(wav16);
            }
        }

        [Fact]
        public void SidMarkersAreTakenOutOfTheSamplesWithTheirTime()
        {
            string sid = SignalFiles.Sid(2, 999.6, 1, 2, SignalFiles.Marker(5), 3, 4);
            try
            {
                Assert.Equal(SignalReader.OpenResult.OK, Licensed().ReadAllData(sid, out int channels, out int rate, out double[][] samples, out SignalReader.Marker[] markers));
                Assert.Equal(1000, rate);
                Assert.Equal(new[] { 1.0, 3 }, samples[0]);
                Assert.Equal(new[] { 2.0, 4 }, samples[1]);
                SignalReader.Marker marker = Assert.Single(markers);
                Assert.Equal(5, marker.Type);
                Assert.Equal(0.002, marker.TimeStamp, 9);
            }
            finally
            {
                File.Delete(sid);
            }
        }

        [Fact]
        public void ReadAllDataWhileRunningLeavesThePlayingFileOpen()
        {
            string playing = SignalFiles.Wav(SignalFiles.Pcm16(1, 2, 3, 4), 1, 8000, 16);
            string other = SignalFiles.Wav(SignalFiles.Pcm16(5, 6), 1, 8000, 16);
            try
            {
                SignalReader reader = Licensed();
                Assert.Equal(SignalReader.OpenResult.OK, reader.OpenFile(playing));
                // The state a started worker leaves: m_thread set, the file open.
                FieldInfo thread = typeof(SignalReader).GetField("m_thread", BindingFlags.Instance | BindingFlags.NonPublic);
                FieldInfo fileReader = typeof(SignalReader).GetField("m_fileReader", BindingFlags.Instance | BindingFlags.NonPublic);
                thread.SetValue(reader, new object());

                Assert.Equal(SignalReader.OpenResult.SignalReaderRunning, reader.ReadAllData(other, out _, out _, out double[][] samples, out _));
                Assert.Null(samples);
                Assert.Equal(playing, reader.FileName);
                Assert.NotNull(fileReader.GetValue(reader)); // the worker's stream is not closed under it

                thread.SetValue(reader, null);
                ((System.IO.BinaryReader)fileReader.GetValue(reader)).Close();
            }
            finally
            {
                File.Delete(playing);
                File.Delete(other);
            }
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace TordeZo.Media.Tests
{
    public class WaveFileTests
    {
        [Fact]
        public void ParseReadsFormatBroadcastChunkAndDataPosition()
        {
            byte[] data = WavBuilder.Pcm24(new int[8000]);
            byte[] bytes = WavBuilder.Build(1, 1, 8000, 3, 24, data, "kn 97dB SPL", "2026-03-04", 16000);
            var wave = new WaveFile();
            wave.Parse(new BinaryReader(new MemoryStream(bytes)));

            Assert.Equal(WaveFormat.Uncompressed24Bit, wave.WaveFormat);
            Assert.Equal(8000, wave.SampleRate);
            Assert.Equal("kn 97dB SPL", wave.Description);
            Assert.Equal("tester", wave.Originator);
            Assert.Equal("2026-03-04", wave.OriginatorDate);
            Assert.Equal(16000, wave.TimeReference);
            Assert.Equal("A=PCM", wave.CodingHistory);
            Assert.Equal(bytes.Length - data.Length, wave.DataPosition);
            Assert.Equal(1.0, wave.DataLengthInSeconds(), 6);
        }

        [Fact]
        public void ParseSkipsFmtBytesBeyondTheFieldsItReads()
        {
            // A PCM fmt chunk of 18 bytes, carrying an extension size of 0.
            byte[] data = WavBuilder.Pcm24(new int[8000]);
            byte[] bytes = WavBuilder.Build(1, 1, 8000, 3, 24, data, "kn 97dB SPL", "2026-03-04", 0, new byte[2]);
            var wave = new WaveFile();
            wave.Parse(new BinaryReader(new MemoryStream(bytes)));

            Assert.Equal("kn 97dB SPL", wave.Description);
            Assert.Equal(bytes.Length - data.Length, wave.DataPosition);
        }

        [Fact]
        public void ParseRejectsFilesThatAreNotRiffWave()
        {
            byte[] bytes = WavBuilder.Build(1, 1, 8000, 3, 24, new byte[3]);
            bytes[8] = (byte)'X';
            Assert.Throws<ArgumentException>(() => new WaveFile().Parse(new BinaryReader(new MemoryStream(bytes))));
        }
    }

    public class SamplesReaderTests
    {
        // One ADPCM block: predictor 1000, step index 0, then nibbles 4 and 0 in the first byte.
        private static byte[] AdpcmBlock()
        {
            var block = new byte[256];
            block[0] = 1000 & 0xff;
            block[1] = 1000 >> 8;
            block[4] = 0x04;
            return block;
        }

        [Fact]
        public void AdpcmReaderDecodesHeaderAndNibbles()
        {
            var reader = new BinaryReader(new MemoryStream(AdpcmBlock()));
            var samples = new AdpcmSamplesReader(reader, 0, 8000, 256);
            var frame = new NewFrameRequestedEventArgs(3);
            samples.GetSamples(frame);

            Assert.Equal(3, frame.Samples);
            // Header 1000; nibble 4 adds step 7 (index 0 -> 2); nibble 0 adds step 9 >> 3 = 1.
            Assert.Equal(1000 / 32768f, frame.Buffer[0]);
            Assert.Equal(1007 / 32768f, frame.Buffer[1]);
            Assert.Equal(1008 / 32768f, frame.Buffer[2]);
        }

        [Fact]
        public void AdpcmSeekToStartDropsNibblesLeftFromBefore()
        {
            var reader = new BinaryReader(new MemoryStream(AdpcmBlock()));
            var samples = new AdpcmSamplesReader(reader, 0, 8000, 256);
            samples.GetSamples(new NewFrameRequestedEventArgs(2));
            samples.SeekAndReturnSamples(TimeSpan.Zero);

            var frame = new NewFrameRequestedEventArgs(2);
            samples.GetSamples(frame);
            Assert.Equal(1000 / 32768f, frame.Buffer[0]);
            Assert.Equal(1007 / 32768f, frame.Buffer[1]);
        }

        [Fact]
        public void UncompressedReaderConverts24BitAnd32BitFloatSamples()
        {
            byte[] pcm = WavBuilder.Pcm24(new[] { 0x400000, -0x800000, 1 });
            var reader24 = new UncompressedSamplesReader(new BinaryReader(new MemoryStream(pcm)), 0, WaveFormat.Uncompressed24Bit, 8000, 3, 1);
            var frame = new NewFrameRequestedEventArgs(4);
            reader24.GetSamples(frame);
            Assert.Equal(3, frame.Samples);
            Assert.Equal(new[] { 0.5f, -1f, 1 / 8388608f }, frame.Buffer.Take(3));

            var floats = new MemoryStream();
            var w = new BinaryWriter(floats);
            w.Write(0.25f); w.Write(-0.75f); w.Write(0.5f); w.Write(0.125f);
            var reader32 = new UncompressedSamplesReader(new BinaryReader(new MemoryStream(floats.ToArray())), 0, WaveFormat.Uncompressed32Bit, 1, 8, 2);
            frame = new NewFrameRequestedEventArgs(8);
            // Seeking one second at one frame per second skips one stereo frame.
            Assert.Equal(2, reader32.SeekAndReturnSamples(TimeSpan.FromSeconds(1)));
            reader32.GetSamples(frame);
            Assert.Equal(2, frame.Samples);
            Assert.Equal(new[] { 0.5f, 0.125f }, frame.Buffer.Take(2));
        }
    }

    public class WaveExporterTests
    {
        [Fact]
        public void ExportCopiesTheTimeSliceAndRewritesTheBroadcastTime()
        {
            int[] source = Enumerable.Range(0, 3000).ToArray();
            string input = WavBuilder.Write(WavBuilder.Build(1, 1, 1000, 3, 24, WavBuilder.Pcm24(source), "slice", "2026-01-01", 0));
            string output = Path.ChangeExtension(input, ".out.wav");
            var start = new DateTime(2026, 1, 1, 0, 0, 1);
            new WaveExporter().Export(input, start, start.AddSeconds(1), 0, output, 0);

            var wave = new WaveFile();
            using (var reader = new BinaryReader(File.OpenRead(output)))
            {
                wave.Parse(reader);
                Assert.Equal(3000, wave.DataLength);
                Assert.Equal("00:00:01", wave.OriginatorTime);
                Assert.Equal(1000, wave.TimeReference);
                var frame = new NewFrameRequestedEventArgs(1000);
                new UncompressedSamplesReader(reader, wave.DataPosition, wave.WaveFormat, 1000, 3, 1).GetSamples(frame);
                Assert.Equal(1000 / 8388608f, frame.Buffer[0]);
                Assert.Equal(1999 / 8388608f, frame.Buffer[999]);
            }
        }

        [Fact]
        public void ExportOfASliceRunningPastTheEndStopsThereAndSizesTheRiffChunk()
        {
            string input = WavBuilder.Write(WavBuilder.Build(1, 1, 1000, 3, 24, WavBuilder.Pcm24(Enumerable.Range(0, 3000).ToArray()), "slice", "2026-01-01", 0));
            string output = Path.ChangeExtension(input, ".out.wav");
            var start = new DateTime(2026, 1, 1, 0, 0, 2, 500);
            Assert.True(Task.Run(() => new WaveExporter().Export(input, start, start.AddSeconds(1), 0, output, 0)).Wait(10000));

            byte[] bytes = File.ReadAllBytes(output);
            Assert.Equal(bytes.Length - 8, BitConverter.ToInt32(bytes, 4));
            Assert.Equal(1500, BitConverter.ToInt32(bytes, bytes.Length - 1504));
            Assert.Equal(WavBuilder.Pcm24(Enumerable.Range(2500, 500).ToArray()), bytes.Skip(bytes.Length - 1500));
        }

        [Fact]
        public void ExportRefusesAStartBeforeTheRecording()
        {
            string input = WavBuilder.Write(WavBuilder.Build(1, 1, 1000, 3, 24, new byte[3000], "slice", "2026-01-02", 0));
            var start = new DateTime(2026, 1, 1, 23, 59, 59);
            var ex = Assert.Throws<Exception>(() => new WaveExporter().Export(input, start, start.AddSeconds(1), 0, input + ".out", 0));
            Assert.Equal("Audiofile too late.", ex.Message);
        }
    }

    public class SpectrumTests
    {
        [Fact]
        public void CalculateAveragesTheCalibratedSpectrumOfASine()
        {
            // 16384 Hz makes each bin 1 Hz wide; a 0.5 full-scale sine at 1024 Hz is -6 dB below the
            // calibration level of 97 - 3 = 94 dB SPL.
            const int rate = 16384;
            var data = new MemoryStream();
            var w = new BinaryWriter(data);
            for (int i = 0; i < rate * 2; i++)
            {
                w.Write((float)(0.5 * Math.Sin(2 * Math.PI * 1024 * i / rate)));
            }
            string path = WavBuilder.Write(WavBuilder.Build(0xFFFE, 1, rate, 4, 32, data.ToArray(), "Gain kn 97dB SPL", "2026-01-01", 0, WavBuilder.FloatExtension()));
            var start = new DateTime(2026, 1, 1);
            float[] spectrum = FourierTransformCalculator.Calculate(path, start, start.AddSeconds(2), out double sampleRate, new Progress<int>(), CancellationToken.None);

            Assert.Equal(rate, sampleRate);
            Assert.Equal(8192, spectrum.Length);
            int peak = Array.IndexOf(spectrum, spectrum.Max());
            Assert.Equal(1024, peak);
            Assert.Equal(94 + 20 * Math.Log10(0.5), spectrum[peak], 1);
        }

        [Fact]
        public void AWeightingIsZeroAtOneKilohertzAndFallsAtLowFrequencies()
        {
            double[] weights = FourierTransformCalculator.GetAWeighting(2000, 16384);
            Assert.Equal(0.0, weights[1000], 1);
            Assert.Equal(-19.1, weights[100], 1);
        }

        [Fact]
        public void FftForwardThenBackwardRestoresTheSignal()
        {
            var data = Enumerable.Range(0, 8).Select(i => new Complex(i, 0)).ToArray();
            FourierTransform.FFT(data, FourierTransform.Direction.Forward);
            Assert.Equal(3.5, data[0].Re, 9);
            FourierTransform.FFT(data, FourierTransform.Direction.Backward);
            Assert.Equal(5.0, data[5].Re, 9);
            Assert.Equal(0.0, data[5].Im, 9);
        }
    }

    public class MediaPlayerTests
    {
        [Fact]
        public void PlayPauseResumeAndStopOnTheOutputDevice()
        {
            string path = WavBuilder.Write(WavBuilder.Build(1, 1, 8000, 3, 24, WavBuilder.Pcm24(new int[8000 * 2 / 2]), "x", "2026-01-01"));
            using (var player = new MediaPlayer(IntPtr.Zero, null))
            {
                var ended = new ManualResetEventSlim();
                player.MediaEndedEvent += (s, e) => ended.Set();
                WaveFile wave = player.Open(path);
                Assert.Equal(TimeSpan.FromSeconds(1), player.Length);
                Assert.Equal(path, player.FileName);

                player.Play();
                Thread.Sleep(300);
                Assert.True(player.IsPlaying);
                Assert.InRange(player.Position.TotalMilliseconds, 150, 700);
                player.Pause();
                Assert.True(player.IsPaused);
                Assert.False(player.IsPlaying);

                player.Play();
                Assert.True(ended.Wait(3000));
                Assert.False(player.IsPlaying);

                player.Stop();
                Assert.Equal(TimeSpan.Zero, player.Position);
            }
        }
    }
}

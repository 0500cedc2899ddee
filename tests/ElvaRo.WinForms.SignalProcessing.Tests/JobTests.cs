using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CSharpSignalToolsDemo;
using ElvaRo.WinForms.SignalProcessing;
using SignalToolsExamples.DigitalFilterDesigned;
using SignalToolsWinForms;
using WelveLioTestAPI;
using Xunit;

namespace ElvaRo.WinForms.SignalProcessing.Tests
{
    /// <summary>
    /// One test a job, through the controls as a program uses them. No licence key is installed,
    /// so the gated outputs come out as zeros of the right shape, as the code says.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void SignalGeneratorOnAFormDeliversEveryWaveformKindThroughDataGenerated()
        {
            var generator = new SignalGenerator { SamplingFrequency = 1000, OutputInterval = 10, ThreadType = ThreadType.Timer };
            generator.WaveFormSines.Add(new SineComponent { Frequency = 50, Amplitude = 1 });
            generator.WaveFormSquares.Add(new SquareComponent { Frequency = 20, Amplitude = 1 });
            generator.WaveFormTriangles.Add(new TriangleComponent { Frequency = 30, Amplitude = 1 });
            generator.WaveFormRandomNoises.Add(new RandomNoiseComponent { Amplitude = 0.1 });
            generator.WaveFormFrequencySineSweeps.Add(new FrequencySineSweepComponent { FrequencyFrom = 10, FrequencyTo = 100, DurationMs = 1000 });
            generator.WaveFormAmplitudeSineSweeps.Add(new AmplitudeSineSweepComponent { AmplitudeFrom = 1, AmplitudeTo = 2, DurationMs = 1000, Frequency = 40 });
            var blocks = new List<DataGeneratedEventArgs>();
            StartedEventArgs started = null;
            bool stopped = false;
            generator.DataGenerated += args => blocks.Add(args);
            generator.Started += args => started = args;
            generator.Stopped += () => stopped = true;

            using (new Host(generator))
            {
                generator.Start();
                Assert.True(Host.Until(() => blocks.Count >= 3));
                generator.StopRequest();
                Assert.True(Host.Until(() => stopped));
            }

            Assert.Equal(1000, started.SamplesPerSecond);
            Assert.Equal(1, started.ChannelCount);
            Assert.All(blocks, b => Assert.Single(b.Samples));
            // unlicensed: same-sized blocks of zeros, time stamps following on from each other
            Assert.All(blocks, b => Assert.All(b.Samples[0], v => Assert.Equal(0, v)));
            for (int i = 1; i < blocks.Count; i++)
                Assert.Equal(blocks[i - 1].FirstSampleTimeStamp + blocks[i - 1].Samples[0].Length / 1000.0, blocks[i].FirstSampleTimeStamp, 9);
            Assert.Contains(generator.GenerateBlock(100)[0], v => v != 0);
        }

        [Fact]
        public void EditorTablesAddEditAndRemoveTheGeneratorsComponents()
        {
            var generator = new SignalGenerator();
            using (new Host(generator))
            {
                // the "all" page holds every table, so each is shown and clickable
                generator.SelectedPage = SelectedPage.All;
                var tables = new Control[]
                {
                    Find<wavetable>(generator), Find<square>(generator), Find<triangle>(generator),
                    Find<noise>(generator), Find<FrequencySweepUserControl>(generator), Find<AmplitudeSweepUserControl>(generator)
                };
                foreach (Control table in tables)
                    All<Button>(table).Single().PerformClick();

                Assert.Single(generator.WaveFormSines);
                Assert.Single(generator.WaveFormSquares);
                Assert.Single(generator.WaveFormTriangles);
                Assert.Single(generator.WaveFormRandomNoises);
                Assert.Single(generator.WaveFormFrequencySineSweeps);
                Assert.Single(generator.WaveFormAmplitudeSineSweeps);

                // each row's Enabled box reaches the generator's copy of its component
                foreach (Control table in tables)
                    All<CheckBox>(table).Single().Checked = false;
                Assert.False(generator.WaveFormSines[0].Enabled);
                Assert.False(generator.WaveFormSquares[0].Enabled);
                Assert.False(generator.WaveFormTriangles[0].Enabled);
                Assert.False(generator.WaveFormRandomNoises[0].Enabled);
                Assert.False(generator.WaveFormFrequencySineSweeps[0].Enabled);
                Assert.False(generator.WaveFormAmplitudeSineSweeps[0].Enabled);

                // a row's own button removes it
                foreach (Control table in tables)
                    All<Button>(All<CheckBox>(table).Single().Parent).Single().PerformClick();
                Assert.Empty(generator.WaveFormSines);
                Assert.Empty(generator.WaveFormSquares);
                Assert.Empty(generator.WaveFormTriangles);
                Assert.Empty(generator.WaveFormRandomNoises);
                Assert.Empty(generator.WaveFormFrequencySineSweeps);
                Assert.Empty(generator.WaveFormAmplitudeSineSweeps);
            }
        }

        [Fact]
        public void AudioOutputTakesSamplesOnThePlaybackDevice()
        {
            var output = new AudioOutput();
            StartedEventArgs started = null;
            bool stopped = false;
            output.Started += args => started = args;
            output.Stopped += () => stopped = true;
            using (new Host(output))
            {
                Assert.Single(AudioOutput.GetPlaybackDevices());
                output.Start();
                for (int i = 0; i < 3; i++)
                    output.AddSamples(new[] { new double[10000], new double[10000] });
                Assert.True(Host.Until(() => started != null));
                output.StopRequest();
                Assert.True(Host.Until(() => stopped));
            }
            Assert.Equal(44100, started.SamplesPerSecond);
            Assert.Equal(16, started.BitsPerSample);
            Assert.Equal(2, started.ChannelCount);
        }

        [Fact]
        public void AudioInputDeliversCapturedBlocks()
        {
            var input = new AudioInput();
            var blocks = new List<DataGeneratedEventArgs>();
            bool stopped = false;
            input.DataGenerated += args => { lock (blocks) blocks.Add(args); };
            input.Stopped += () => stopped = true;
            using (new Host(input))
            {
                Assert.Single(AudioInput.GetRecordingDevices());
                input.Start();
                Assert.True(Host.Until(() => { lock (blocks) return blocks.Count >= 2; }));
                input.StopRequest();
                Assert.True(Host.Until(() => stopped));
            }
            lock (blocks)
                Assert.Equal(blocks.Count, blocks.Distinct().Count()); // each block is raised once
            lock (blocks)
                Assert.All(blocks, b =>
                {
                    Assert.Equal(2, b.Samples.Length);
                    Assert.NotEmpty(b.Samples[0]);
                    Assert.All(b.Samples[1], v => Assert.Equal(0, v));
                });
        }

        [Fact]
        public void SignalReaderPlaysAWaveFileToItsEndAndReportsMarkers()
        {
            string wav = SignalFiles.Wav(SignalFiles.Pcm16(new short[2 * 2000]), 2, 8000, 16);
            string sid = SignalFiles.Sid(1, 1000, 7, SignalFiles.Marker(5), 8, 9);
            try
            {
                var reader = new SignalReader { OutputInterval = 5 };
                Assert.Equal(SignalReader.OpenResult.OK, reader.OpenFile(wav));
                Assert.Equal(8000, reader.SamplingFrequency);
                Assert.Equal(2, reader.ChannelCount);
                Assert.Equal(2000, reader.Length);

                int samples = 0, endOfFile = 0;
                bool stopped = false;
                reader.DataGenerated += args => { lock (reader) samples += args.Samples[1].Length; };
                reader.EndOfFile += () => endOfFile++;
                reader.Stopped += () => stopped = true;
                reader.Start();
                Assert.True(Host.Until(() => stopped));
                Assert.Equal(2000, samples);
                Assert.Equal(1, endOfFile);

                var markers = new List<MarkerReadEventArgs>();
                stopped = false;
                reader.MarkerRead += args => markers.Add(args);
                Assert.Equal(SignalReader.OpenResult.OK, reader.OpenFile(sid));
                reader.Start();
                Assert.True(Host.Until(() => stopped));
                Assert.Equal(5, Assert.Single(markers).MarkerType);
            }
            finally
            {
                File.Delete(wav);
                File.Delete(sid);
            }
        }

        [Fact]
        public void SpectrumCalculatorWithoutAKeyGivesAZeroPowerSpectrum()
        {
            double[] sine = Enumerable.Range(0, 64).Select(i => Math.Sin(2 * Math.PI * 4 * i / 64)).ToArray();
            using (var calculator = new SpectrumCalculator())
            {
                Assert.True(calculator.PowerSpectrum(sine, out double[] power));
                Assert.Equal(128, power.Length);
                Assert.All(power, v => Assert.Equal(0, v));
            }
        }

        [Fact]
        public void FiltersWithoutAKeyStayUnconfiguredAndMovingAverageSmooths()
        {
            Assert.Equal(new[] { 3.0, 4, 5 }, FilterRoutines.MovingAverage(new[] { 2.0, 4, 6 }, 3));
            Assert.False(new FIRFilter(new[] { 0.5, 0.5 }).FilterData(new[] { 1.0, 2 }, out double[] fir));
            Assert.Empty(fir);
            Assert.False(new IIRFilter(new[] { 0.5 }, new[] { 1.0, -0.5 }, -10, 10, 1).FilterData(new[] { 1.0 }, out double[] iir));
            Assert.Null(iir);
        }

        internal static T Find<T>(Control root) where T : Control => All<T>(root).Single();

        internal static IEnumerable<T> All<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T match)
                    yield return match;
                foreach (T inner in All<T>(child))
                    yield return inner;
            }
        }
    }
}

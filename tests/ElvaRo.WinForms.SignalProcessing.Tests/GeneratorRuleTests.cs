using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.WinForms.SignalProcessing;
using Xunit;

namespace ElvaRo.WinForms.SignalProcessing.Tests
{
    /// <summary>
    /// The waveform formulas, the sweeps and the master/slave timing of SignalGenerator.
    /// GenerateBlock starts at the first sample, at time 1 / SamplingFrequency.
    /// </summary>
    public class GeneratorRuleTests
    {
        private static double[] Generate(int samplingFrequency, int count, Action<SignalGenerator> add)
        {
            // disposed, so its table refresh timer does not tick in a later test
            using (var generator = new SignalGenerator { SamplingFrequency = samplingFrequency })
            {
                add(generator);
                return generator.GenerateBlock(count)[0];
            }
        }

        [Fact]
        public void SineUsesAmplitudeOffsetFrequencyAndDelay()
        {
            double[] y = Generate(1000, 100, g => g.WaveFormSines.Add(new SineComponent { Amplitude = 2, Offset = 1, Frequency = 50, DelayMs = 2 }));
            for (int j = 0; j < y.Length; j++)
            {
                double t = (j + 1) / 1000.0;
                Assert.Equal(1 + 2 * Math.Sin(2 * Math.PI * 50 * (t - 0.002)), y[j], 9);
            }
        }

        [Fact]
        public void SquareIsHighForTheSymmetryShareOfEachPeriod()
        {
            double[] y = Generate(1000, 200, g => g.WaveFormSquares.Add(new SquareComponent { Amplitude = -3, Offset = 1, Frequency = 10, Symmetry = 0.25 }));
            // period 100 samples: high (offset + |amplitude|) before 25 ms, low after
            Assert.Equal(4, y[9]);
            Assert.Equal(4, y[23]);
            Assert.Equal(-2, y[29]);
            Assert.Equal(-2, y[98]);
            Assert.Equal(4, y[109]);
        }

        [Fact]
        public void TriangleRisesFallsAndReturnsToZeroEachPeriod()
        {
            double[] y = Generate(1000, 100, g => g.WaveFormTriangles.Add(new TriangleComponent { Amplitude = 2, Frequency = 10, Symmetry = 0.5 }));
            Assert.Equal(0.4, y[4], 9);  // 5 ms: a fifth of the way up
            Assert.Equal(2, y[24], 9);   // 25 ms: top
            Assert.Equal(0, y[49], 9);   // 50 ms: crossing down
            Assert.Equal(-2, y[74], 9);  // 75 ms: bottom
            Assert.Equal(-1.6, y[79], 9); // 80 ms: a fifth of the way back
        }

        [Fact]
        public void NoiseStaysWithinOffsetPlusMinusAmplitude()
        {
            double[] y = Generate(1000, 2000, g => g.WaveFormRandomNoises.Add(new RandomNoiseComponent { Amplitude = 2, Offset = 5 }));
            Assert.All(y, v => Assert.InRange(v, 3, 7));
            Assert.True(y.Distinct().Count() > 100);
        }

        [Fact]
        public void FrequencySweepPassesTheMidFrequencyHalfWayAndRestartsEachDuration()
        {
            const int fs = 100000;
            double[] y = Generate(fs, 2 * fs, g => g.WaveFormFrequencySineSweeps.Add(new FrequencySineSweepComponent { Amplitude = 1, FrequencyFrom = 100, FrequencyTo = 200, DurationMs = 1000 }));
            // from 0.45 s to 0.55 s the frequency goes 145..155 Hz: 15 periods, 30 zero crossings
            int crossings = 0;
            for (int j = (int)(0.45 * fs); j < (int)(0.55 * fs); j++)
                if (Math.Sign(y[j]) != Math.Sign(y[j + 1]))
                    crossings++;
            Assert.InRange(crossings, 29, 31);
            Assert.Equal(y[1234], y[1234 + fs], 6);
        }

        [Fact]
        public void AmplitudeSweepRampsTheEnvelopeAndKeepsTheCarrierRunning()
        {
            double[] y = Generate(1000, 2000, g => g.WaveFormAmplitudeSineSweeps.Add(new AmplitudeSineSweepComponent { AmplitudeFrom = 1, AmplitudeTo = 3, Frequency = 10, DurationMs = 1000, Offset = 0.5 }));
            // 525 ms: the carrier is at its peak and the envelope at 1 + 2 * 0.525
            Assert.Equal(0.5 + 2.05, y[524], 9);
            // 1025 ms: the ramp has started again, the carrier has not
            Assert.Equal(0.5 + 1.05, y[1024], 9);
        }

        [Fact]
        public void FactorScalesTheSumAndDisabledComponentsAddNothing()
        {
            double[] y = Generate(1000, 10, g =>
            {
                g.Factor = 0.001;
                g.WaveFormSines.Add(new SineComponent { Amplitude = 0, Offset = 3 });
                g.WaveFormSquares.Add(new SquareComponent { Amplitude = 100, Enabled = false });
            });
            Assert.All(y, v => Assert.Equal(0.003, v, 12));
        }

        [Fact]
        public void SlavesGenerateOnTheMastersClockIntoTheMastersBlocks()
        {
            var master = new SignalGenerator { SamplingFrequency = 1000, OutputInterval = 10, ThreadType = ThreadType.Timer };
            var slave = new SignalGenerator { SamplingFrequency = 10 };
            master.WaveFormSines.Add(new SineComponent { Amplitude = 1, Frequency = 7 });
            slave.WaveFormTriangles.Add(new TriangleComponent { Amplitude = 1, Frequency = 20 });
            slave.MasterGenerator = master;
            using (var other = new SignalGenerator())
                Assert.Throws<Exception>(() => master.MasterGenerator = other);

            double[][] block = master.GenerateBlock(50);
            Assert.Equal(2, block.Length);
            Assert.Equal(Generate(1000, 50, g => g.WaveFormTriangles.Add(new TriangleComponent { Amplitude = 1, Frequency = 20 })), block[1]);

            var blocks = new List<DataGeneratedEventArgs>();
            bool slaveDelivered = false;
            master.m_bExecutesFully = true; // behind the licence gate
            master.DataGenerated += args => blocks.Add(args);
            slave.DataGenerated += args => slaveDelivered = true;
            using (new Host(master, slave))
            {
                master.Start();
                Assert.True(slave.Running);
                Assert.Equal(1000, slave.SamplingFrequency);
                Assert.True(Host.Until(() => blocks.Count >= 3));
                master.StopRequest();
                Assert.True(Host.Until(() => !master.Running));
            }
            Assert.False(slaveDelivered);
            double expectedStart = blocks[0].FirstSampleTimeStamp;
            foreach (DataGeneratedEventArgs b in blocks)
            {
                Assert.Equal(2, b.Samples.Length);
                Assert.Equal(b.Samples[0].Length, b.Samples[1].Length);
                Assert.Equal(expectedStart, b.FirstSampleTimeStamp, 9);
                for (int j = 0; j < b.Samples[0].Length; j++)
                    Assert.Equal(Math.Sin(2 * Math.PI * 7 * (b.FirstSampleTimeStamp + j / 1000.0)), b.Samples[0][j], 6);
                expectedStart += b.Samples[0].Length / 1000.0;
            }
        }

        [Fact]
        public void AudioSampleCollectorKeepsSamplesAppendedWhileItWaitsForTheLock()
        {
            var collector = new AudioSampleCollector();
            var left = new List<double>();
            collector.DataGenerated += args => { lock (left) left.AddRange(args.Samples[0]); };
            Assert.True(collector.Start(16));
            try
            {
                lock (collector.SyncRoot)
                {
                    collector.RawData[0] = 1; collector.RawData[1] = -1;
                    collector.WriteIndex = 2;
                    // the worker reads WriteIndex (2) outside the lock and then waits here
                    System.Threading.Thread.Sleep(300);
                    collector.RawData[2] = 2; collector.RawData[3] = -2;
                    collector.WriteIndex = 4;
                }
                for (int wait = 0; wait < 200; wait++)
                {
                    lock (left) if (left.Count >= 2) break;
                    System.Threading.Thread.Sleep(10);
                }
                lock (left)
                    Assert.Equal(new[] { 1.0, 2.0 }, left);
            }
            finally
            {
                collector.Stop();
            }
        }
    }
}

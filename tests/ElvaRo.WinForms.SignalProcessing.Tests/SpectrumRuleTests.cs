using System;
using System.Linq;
using ElvaRo.MathCore;
using ElvaRo.WinForms.SignalProcessing;
using Xunit;

namespace ElvaRo.WinForms.SignalProcessing.Tests
{
    /// <summary>
    /// Transform scaling and bins of ElvaRo.MathCore, and SpectrumCalculator behind its gate.
    /// </summary>
    public class SpectrumRuleTests
    {
        private static double[] Wave(int n, Func<int, double> f) => Enumerable.Range(0, n).Select(f).ToArray();

        [Theory]
        [InlineData(64)]   // radix-2
        [InlineData(48)]   // direct transform
        public void ForwardPutsHalfTheAmplitudeTimesNAtTheBinAndItsMirror(int n)
        {
            var math = new MKLObject().Math();
            double[] x = Wave(n, i => 3 * Math.Cos(2 * Math.PI * 5 * i / n) + 2 * Math.Sin(2 * Math.PI * 9 * i / n) + 1);
            Assert.Equal(MathCore.MathCore.FFTStatus.FFTStatus_OK, math.FFTCalculateForward(x, out double[] spectrum));
            Assert.Equal(2 * n, spectrum.Length);
            Assert.Equal(n, spectrum[0], 6);                    // DC: 1 * N
            Assert.Equal(3.0 * n / 2, spectrum[2 * 5], 6);      // cosine: real part
            Assert.Equal(3.0 * n / 2, spectrum[2 * (n - 5)], 6);
            Assert.Equal(-2.0 * n / 2, spectrum[2 * 9 + 1], 6); // sine: imaginary part
            Assert.Equal(2.0 * n / 2, spectrum[2 * (n - 9) + 1], 6);
            Assert.Equal(0, spectrum[2 * 7], 6);

            Assert.Equal(MathCore.MathCore.FFTStatus.FFTStatus_OK, math.FFTCalculateBackward(spectrum, out double[] back));
            Assert.Equal(x, back, new Tolerance(1e-9));
        }

        [Fact]
        public void InvalidInputIsRefused()
        {
            using (var calculator = new SpectrumCalculator())
            {
                Assert.False(calculator.CalculateBackward(new double[3], out double[] samples));
                Assert.Empty(samples);
                Assert.False(calculator.CalculateForward(new float[0], out float[] fft));
                Assert.Empty(fft);
                // A zero window has no step through the samples.
                var zeroWindow = System.Threading.Tasks.Task.Run(() => calculator.PowerSpectrumOverlapped(new double[8], 0, 50, out double[] none, out int processed));
                Assert.True(zeroWindow.Wait(10000) && !zeroWindow.Result);
            }
        }

        [Fact]
        public void PowerSpectrumAndOverlappedWindowsBehindTheGate()
        {
            using (var calculator = BehindGate.Spectrum(new SpectrumCalculator()))
            {
                double[] sine = Wave(2048, i => 0.5 * Math.Sin(2 * Math.PI * 16 * i / 1024));
                Assert.True(calculator.PowerSpectrum(sine.Take(1024).ToArray(), out double[] power));
                Assert.Equal(0.5 * 512, power[2 * 16 + 1], 6);
                Assert.Equal(0, power[2 * 15 + 1], 6);

                // windows of 1024 at half overlap: at 0, 512 and 1024, summed
                Assert.True(calculator.PowerSpectrumOverlapped(sine, 1024, 50, out double[] sum, out int processed));
                Assert.Equal(1024, sum.Length);
                Assert.Equal(2047, processed);
                Assert.Equal(3 * 0.5 * 512, sum[2 * 16 + 1], 6);

                float[] single = sine.Select(v => (float)v).ToArray();
                Assert.True(calculator.CalculateForward(single, out float[] forward));
                Assert.True(calculator.CalculateBackward(forward, out float[] back));
                Assert.Equal(single, back, new ToleranceF(1e-5f));
            }
        }

        private sealed class Tolerance : System.Collections.Generic.IEqualityComparer<double>
        {
            private readonly double eps;
            public Tolerance(double eps) { this.eps = eps; }
            public bool Equals(double a, double b) => Math.Abs(a - b) <= eps;
            public int GetHashCode(double v) => 0;
        }

        private sealed class ToleranceF : System.Collections.Generic.IEqualityComparer<float>
        {
            private readonly float eps;
            public ToleranceF(float eps) { this.eps = eps; }
            public bool Equals(float a, float b) => Math.Abs(a - b) <= eps;
            public int GetHashCode(float v) => 0;
        }
    }
}

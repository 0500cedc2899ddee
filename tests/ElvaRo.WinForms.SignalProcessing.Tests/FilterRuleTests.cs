using System;
using System.Linq;
using ElvaRo.WinForms.SignalProcessing;
using Xunit;

namespace ElvaRo.WinForms.SignalProcessing.Tests
{
    /// <summary>
    /// Filter coefficients and state, behind the licence gate; the moving average has no gate.
    /// </summary>
    public class FilterRuleTests
    {
        [Fact]
        public void FirImpulseResponseIsItsFactorsAndWarmUpDropsTheFirstOutputs()
        {
            var fir = BehindGate.Filter(new FIRFilter());
            fir.SetFactors(new[] { 1.0, 2, 3 });
            Assert.True(fir.FilterData(new[] { 1.0, 0, 0, 0 }, out double[] y));
            Assert.Equal(new[] { 1.0, 2, 3, 0 }, y);

            fir = BehindGate.Filter(new FIRFilter());
            fir.SetFactors(new[] { 0.2, 0.2, 0.2, 0.2, 0.2 });
            Assert.Equal(2, fir.GetDelay());
            // with 5 factors output starts at the second input; the state carries on
            Assert.True(fir.FilterData(Enumerable.Repeat(1.0, 10).ToArray(), out y, 1));
            Assert.Equal(new[] { 0, 0.6, 0.8, 1, 1, 1, 1, 1, 1 }, y.Select(v => Math.Round(v, 9)));
            Assert.True(fir.FilterData(new[] { 1.0, 1 }, out y));
            Assert.Equal(2, y.Length);
            Assert.True(fir.FilterData(0, out double one) && fir.CanOutput);
            Assert.Equal(0.8, one, 9);
        }

        [Fact]
        public void IirAppliesNumeratorsToInputsAndDenominatorsToOutputsInMatlabOrder()
        {
            // the class documentation's coefficients, a Matlab style b/a pair
            double[] b = { -0.010554729811666, 0.021109459623333, -0.010554729811666 };
            double[] a = { 1, -1.981297826304409, 0.981743876282062 };
            var iir = BehindGate.Filter(new IIRFilter());
            iir.SetABFactors(b, a, -10000, 10000, 1);
            var random = new Random(3);
            double[] x = Enumerable.Range(0, 200).Select(i => random.NextDouble() - 0.5).ToArray();
            Assert.True(iir.FilterData(x, out double[] y));
            Assert.Equal(Reference(b, a, x), y.Select(v => Math.Round(v, 12)));

            // orders of their own: y[n] = 0.5 x[n] + 0.5 y[n-1], input divided by the gain
            iir = BehindGate.Filter(new IIRFilter());
            iir.SetABFactors(new[] { 0.5 }, new[] { 1, -0.5 }, -10, 10, 2);
            Assert.True(iir.FilterData(new[] { 2.0, 0, 0 }, out y));
            Assert.Equal(new[] { 0.5, 0.25, 0.125 }, y);
        }

        [Fact]
        public void IirSetFactorsTakesNumeratorsThenDenominatorsInOneArray()
        {
            double[] b = { -0.010554729811666, 0.021109459623333, -0.010554729811666 };
            double[] a = { 1, -1.981297826304409, 0.981743876282062 };
            var iir = BehindGate.Filter(new IIRFilter());
            iir.SetFactors(b.Concat(a).ToArray(), -10000, 10000);
            double[] x = Enumerable.Range(0, 50).Select(i => i % 7 - 3.0).ToArray();
            Assert.True(iir.FilterData(x, out double[] y));
            Assert.Equal(Reference(b, a, x), y.Select(v => Math.Round(v, 12)));
        }

        /// <summary>Matlab's filter(b, a, x) with a(1) = 1, rounded to 12 places.</summary>
        private static double[] Reference(double[] b, double[] a, double[] x)
        {
            double[] y = new double[x.Length];
            for (int n = 0; n < x.Length; n++)
            {
                double sum = 0;
                for (int k = 0; k < b.Length && k <= n; k++)
                    sum += b[k] * x[n - k];
                for (int k = 1; k < a.Length && k <= n; k++)
                    sum -= a[k] * y[n - k];
                y[n] = sum;
            }
            return y.Select(v => Math.Round(v, 12)).ToArray();
        }

        [Fact]
        public void MovingAverageClipsAtTheEndsAndWidensEvenWindows()
        {
            // a window of 4 averages up to 5 values: two on each side
            Assert.Equal(new[] { 2, 2.5, 3, 4, 4.5, 5 }, FilterRoutines.MovingAverage(new[] { 1.0, 2, 3, 4, 5, 6 }, 4));
            double[] values = { 1, 2 };
            Assert.Same(values, FilterRoutines.MovingAverage(values, 1));
            Assert.Null(FilterRoutines.MovingAverage(null, 3));
        }
    }
}

using Xunit;

namespace ElvaRo.WPF.BindableCharting.Tests
{
    // Regression fitting: the public MathRoutines.PolynomialRegression/LinearRegression and, through the same
    // Mathematics.PolynomialRegression, PointLineSeries' RegressionFitting (LineFit = order 1, PolynomialFit).
    public class RegressionTests
    {
        [Fact]
        public void PolynomialFitRecoversTheFactorsAndEvaluatesNewX()
        {
            double[] x = { -2, -1, 0, 1, 2, 3 };
            double[] y = new double[x.Length];
            for (int i = 0; i < x.Length; i++)
                y[i] = 1 + 2 * x[i] + 3 * x[i] * x[i];

            double[] factors;
            double[] fit = MathRoutines.PolynomialRegression(x, y, new double[] { 4, 0.5 }, 2, out factors);

            Assert.Equal(3, factors.Length);
            Assert.Equal(1, factors[0], 6);
            Assert.Equal(2, factors[1], 6);
            Assert.Equal(3, factors[2], 6);
            Assert.Equal(57, fit[0], 6);
            Assert.Equal(2.75, fit[1], 6);

            double[] line = MathRoutines.LinearRegression(new double[] { 1, 2, 3 }, new double[] { 2, 4, 6 }, new double[] { 10 });
            Assert.Equal(20, line[0], 9);
        }

        [Fact]
        public void FitsThatCannotBeMadeGiveNull()
        {
            double[] factors;
            Assert.Null(MathRoutines.PolynomialRegression(new double[] { 1, 2 }, new double[] { 1, 2 }, new double[] { 1 }, 0, out factors));
            Assert.Null(factors);

            // Every x equal: no line fits.
            Assert.Null(MathRoutines.LinearRegression(new double[] { 1, 1, 1 }, new double[] { 1, 2, 3 }, new double[] { 1 }));
            // Fewer than two points, or x and y of unequal length.
            Assert.Null(MathRoutines.LinearRegression(new double[] { 1 }, new double[] { 1 }, new double[] { 1 }));
            Assert.Null(MathRoutines.LinearRegression(new double[] { 1, 2, 3 }, new double[] { 1, 2 }, new double[] { 1 }));
        }
    }
}

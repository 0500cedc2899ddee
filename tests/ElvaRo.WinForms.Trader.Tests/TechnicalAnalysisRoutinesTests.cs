using System;
using ElvaRo.WinForms.Trader;
using ElvaRo.WinForms.Trader.Routines;
using Xunit;

namespace ElvaRo.WinForms.Trader.Tests
{
    /// <summary>
    /// The indicator maths of Routines/TechnicalAnalysisRoutines.cs on short series worked out by
    /// hand. Each result is aligned with the end of its input.
    /// </summary>
    public class TechnicalAnalysisRoutinesTests
    {
        static void Near(double[] expected, double[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i], 6);
        }

        [Fact]
        public void MovingAverages()
        {
            double[] values = { 1, 2, 3, 4, 5, 10 };
            Near(new[] { 2, 3, 4, 19 / 3.0 }, TechnicalAnalysisRoutines.CalculateSimpleMovingAverage(values, 3));
            // Seeded with the first window's mean, then weighted 2 / (n + 1).
            Near(new double[] { 2, 3, 4, 7 }, TechnicalAnalysisRoutines.CalculateExponentialMovingAverage(values, 3));
            // The EMA needs one value more than its period; the SMA none.
            Assert.Null(TechnicalAnalysisRoutines.CalculateExponentialMovingAverage(new double[] { 1, 2, 3 }, 3));
            Assert.Null(TechnicalAnalysisRoutines.CalculateSimpleMovingAverage(values, 7));
            // The least-squares line through each window, read at the window's last bar.
            Near(new[] { 23 / 6.0 }, TechnicalAnalysisRoutines.CalculateTimeSeriesMovingAverage(new double[] { 1, 2, 4 }, 3));
        }

        [Fact]
        public void RelativeStrengthIndexUsesWilderSmoothing()
        {
            // Gains 1, 1, loss 1, then gain 1: RS 2, then (2/3*2+1)/(1/3*2) = 3.5.
            Near(new[] { 200 / 3.0, 700 / 9.0 }, TechnicalAnalysisRoutines.CalculateRelativeStrengthIndex(new double[] { 1, 2, 3, 2, 3 }, 3));
        }

        [Fact]
        public void BollingerBandsLieTwoPopulationDeviationsAroundTheAverage()
        {
            double[] v = { 1, 2, 3, 4, 5 };
            TechnicalAnalysisRoutines.CalculateBollingerBand(v, v, v, 2, 3, out double[] avg, out double[] upper, out double[] lower);
            double d = 2 * Math.Sqrt(2 / 3.0);
            Near(new double[] { 2, 3, 4 }, avg);
            Near(new[] { 2 + d, 3 + d, 4 + d }, upper);
            Near(new[] { 2 - d, 3 - d, 4 - d }, lower);
        }

        [Fact]
        public void MacdAlignsTheAveragesAtTheirEnds()
        {
            double[] v = { 1, 4, 9, 16, 25, 36, 49, 64 };
            TechnicalAnalysisRoutines.CalculateMACD(v, 2, 4, 3,
                MovingAverageType.SimpleMovingAverage, MovingAverageType.SimpleMovingAverage, MovingAverageType.SimpleMovingAverage,
                out double[] macd, out double[] signal, out double[] histogram);
            Near(new double[] { 5, 7, 9, 11, 13 }, macd);
            Near(new double[] { 7, 9, 11 }, signal);
            Near(new double[] { 2, 2, 2 }, histogram);
        }

        [Fact]
        public void SchaffTrendCycleSignalRunsTwoStochasticsOverTheMacdSignal()
        {
            // MACD(1, 2) = half of each step: 0, 10, 1, 9, 2, 8, 3; its 2-bar signal alternates
            // 5, 5.5, …; each 2-bar stochastic then gives 100 on a rise and 0 on a fall.
            double[] v = { 0, 0, 20, 22, 40, 44, 60, 66 };
            var sma = MovingAverageType.SimpleMovingAverage;
            Near(new double[] { 0, 100, 0, 100 }, TechnicalAnalysisRoutines.CalculateSchaffTrendCycleSignal(
                v, v, v, 1, 2, 2, 2, 1, 1, 2, 1, 1, sma, sma, sma, sma, sma, sma, sma));
        }

        [Fact]
        public void StochasticOscillatorPlacesTheCloseInTheWindowsRange()
        {
            TechnicalAnalysisRoutines.CalculateStochasticOscillator(
                new double[] { 2, 3, 5, 4 }, new double[] { 3, 4, 5, 6 }, new double[] { 1, 2, 3, 2 }, 3, 2,
                out double[] k, out double[] d);
            Near(new double[] { 100, 50 }, k);
            Near(new double[] { 75 }, d);
        }

        [Fact]
        public void AverageTrueRangeCountsGapsFromThePreviousClose()
        {
            // True ranges 2, 2 and 5 (a gap up from close 10 to high 15).
            Near(new[] { 2, 3.5 }, TechnicalAnalysisRoutines.CalculateAverageTrueRange(
                new double[] { 9, 10, 14 }, new double[] { 10, 11, 15 }, new double[] { 8, 9, 13 }, 2));
        }

        [Fact]
        public void MoneyFlowIndexIsAHundredWhenEveryBarRises()
        {
            double[] v = { 1, 2, 3, 4, 5 };
            double[] volumes = { 1, 1, 1, 1, 1 };
            // Only positive flow in each window of 2: the ratio is unbounded, the MFI 100.
            Near(new double[] { 100, 100, 100 }, TechnicalAnalysisRoutines.CalculateMoneyFlowIndex(v, v, v, volumes, 2));
            // A period longer than the data gives no values instead of throwing.
            Assert.Null(TechnicalAnalysisRoutines.CalculateMoneyFlowIndex(v, v, v, volumes, 6));
        }

        [Fact]
        public void LinearRegressionForecastIsTheLineAtTheBarAfterEachWindow()
        {
            // y = 2x + 1: each window's line is the same; its forecast is the next bar's value.
            TechnicalAnalysisRoutines.CalculateLinearRegression(new double[] { 1, 3, 5, 7, 9 }, 3,
                out double[] slope, out double[] intercept, out double[] forecast, out double[] r2);
            Near(new double[] { 2, 2, 2 }, slope);
            Near(new double[] { 7, 9, 11 }, forecast);
        }
    }
}

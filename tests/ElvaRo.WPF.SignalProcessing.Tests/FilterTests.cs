using System.Reflection;
using Xunit;

namespace ElvaRo.WPF.SignalProcessing.Tests
{
    /// <summary>FIRFilter behind and before its licence gate, and FilterRoutines.MovingAverage.</summary>
    public class FilterTests
    {
        [Fact]
        public void FirFilterStaysUnconfiguredWithoutALicenceAndBehindTheGateGivesItsImpulseResponse()
        {
            var factors = new[] { 0.5, 0.25, 0.125 };
            var closed = new FIRFilter(factors);
            Assert.Null(closed.GetFactors());
            Assert.False(closed.FilterData(1, out double none));
            Assert.Equal(0, none);

            var filter = new FIRFilter();
            object routines = typeof(FIRFilter).GetField("filterRoutines", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(filter);
            typeof(FilterRoutines).GetField("isLicensed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(routines, true);
            filter.SetFactors(factors);
            var response = new double[5];
            for (int i = 0; i < 5; i++)
                Assert.True(filter.FilterData(i == 0 ? 1 : 0, out response[i]));
            Assert.Equal(new[] { 0.5, 0.25, 0.125, 0, 0 }, response);
            Assert.True(filter.CanOutput);
        }

        [Fact]
        public void MovingAverageClipsTheWindowAtTheEnds()
        {
            double[] values = { 1, 2, 3, 4, 10 };
            Assert.Equal(new[] { 2.0, 2.5, 4, 4.75, 17.0 / 3 }, FilterRoutines.MovingAverage(values, 4));
            Assert.Same(values, FilterRoutines.MovingAverage(values, 1));
            Assert.Null(FilterRoutines.MovingAverage(null, 3));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using CyreNia.Model;
using Xunit;

namespace CyreNia.Tests
{
    /// <summary>
    /// Interval sampling of the series and the splines drawn through them.
    /// </summary>
    public class SampleTests : IDisposable
    {
        private readonly TestServices services = new TestServices();

        public void Dispose() => services.Dispose();

        [Fact]
        public void IntervalAndFrequencyFollowEachOtherAndUpdatesAreHeldBack()
        {
            var sample = new RecordedSample();
            var raised = new List<string>();
            sample.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            sample.BeginUpdate();
            sample.Interval = 40;
            sample.YValues = new List<double> { 1, 2, 3 };
            Assert.Empty(raised);
            sample.EndUpdate();

            Assert.Equal(25, sample.Frequency);
            Assert.Contains("YValues", raised);
            Assert.Equal(1, raised.Count(n => n == "Interval"));
            Assert.Equal(0.08, sample.MaxX, 9);
            sample.Frequency = 50;
            Assert.Equal(20, sample.Interval);
            Assert.Throws<ArgumentOutOfRangeException>(() => sample.Interval = 0);
        }

        [Fact]
        public void ImportSentToRecordKeepsEveryMarkerIntervalthValueAtTheMatchingRate()
        {
            Profile profile = services.Data.SelectedProfile;
            profile.Fis.Frequency = 100;
            profile.Fis.MarkerInterval = 4;
            profile.Fis.YValues = Enumerable.Range(0, 10).Select(i => (double)i).ToList();

            profile.CopyImportToRecord();

            Assert.Equal(new[] { 0.0, 4, 8 }, profile.RecordedSample.YValues);
            Assert.Equal(25, profile.RecordedSample.Frequency, 9);
            Assert.Equal(40, profile.RecordedSample.Interval, 9);
            Assert.Equal(SplineGenerationSource.Recorded, profile.SplineSource);
        }

        [Fact]
        public void SplineFollowsTheProfilesSourceThroughItsMarkersOnceAMillisecond()
        {
            Profile profile = services.Data.SelectedProfile;
            profile.RecordedSample.Interval = 20;
            profile.RecordedSample.YValues = new List<double> { 0, 1, 4 };
            profile.Fis.Frequency = 100;
            profile.Fis.MarkerInterval = 2;
            profile.Fis.YValues = new List<double> { 5, 9, 6, 9, 7 };

            double[] recorded = Utilities.CreateSplineData(profile);
            profile.SplineSource = SplineGenerationSource.FixedInterval;
            double[] fixedInterval = Utilities.CreateSplineData(profile);

            Assert.Equal(41, recorded.Length);
            Assert.Equal(new[] { 0.0, 1, 4 }, new[] { recorded[0], recorded[20], recorded[40] });
            Assert.Equal(41, fixedInterval.Length);
            Assert.Equal(new[] { 5.0, 6, 7 }, new[] { fixedInterval[0], fixedInterval[20], fixedInterval[40] });
            profile.Fis.YValues = new List<double>();
            Assert.Empty(Utilities.CreateSplineData(profile));
        }

        [Fact]
        public void SpeedIsDerivedFromPositionsAndBackAtTheInterval()
        {
            double[] speed = Utilities.SetSpeedFromPosition(new[] { 1.0, 1.5, 1.0 }, 100);
            Assert.Equal(new[] { 0.0, 5, -5 }, speed);
            Assert.Equal(new[] { 1.0, 1.5, 1.0 }, Utilities.SetPositionFromSpeed(speed, 1.0, 100));
        }
    }
}

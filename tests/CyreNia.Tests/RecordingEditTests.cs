using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using CyreNia.Model;
using CyreNia.ViewModel;
using Xunit;

namespace CyreNia.Tests
{
    /// <summary>
    /// The edits of a recording on the points the edit grid and chart show.
    /// </summary>
    public class RecordingEditTests
    {
        private static RecordedSelectedObservableCollection Points(params double[] values)
        {
            var sample = new Sample { Interval = 10, YValues = values.ToList() };
            var points = new RecordedSelectedObservableCollection();
            points.AddSample(sample);
            return points;
        }

        private static double[] Ys(RecordedSelectedObservableCollection points) => points.Select(p => p.Y).ToArray();

        [Fact]
        public void PointsAreSpacedByTheIntervalAndRespacedWhenItChanges()
        {
            var points = Points(1, 2, 3);
            Assert.Equal(new[] { 0.0, 10, 20 }, points.Select(p => p.X));

            points.Interval = 25;

            Assert.Equal(new[] { 0.0, 25, 50 }, points.Select(p => p.X));
            Assert.Equal(new[] { 1.0, 2, 3 }, Ys(points));
        }

        [Fact]
        public void ShiftMovesTheSelectedPointsOrAllAndALockedRangeStays()
        {
            var points = Points(1, 2, 3, 4);
            points.Add(1);
            Assert.Equal(new[] { 2.0, 3, 4, 5 }, Ys(points));

            points[1].IsSelected = true;
            points[2].IsSelected = true;
            points.LockSelectionRange();
            points[1].IsSelected = false;
            points.Add(0.5);
            points.UnlockSelectionRange();
            points.Subtract(1);

            Assert.Equal(new[] { 2.0, 3.5, 3.5, 5 }, Ys(points));
        }

        [Fact]
        public void GainAndScaleArePreviewsUntilApplied()
        {
            var points = Points(0, 0, 10, 0, 0);
            points.FilterGain = 1;
            Assert.Equal(2, points[2].Y, 6);
            points.FilterGain = 0;
            Assert.Equal(new[] { 0.0, 0, 10, 0, 0 }, Ys(points));

            points[2].IsSelected = true;
            points.PositionScale = 50;
            Assert.Equal(new[] { 0.0, 0, 5, 0, 0 }, Ys(points));
            points.PositionScaleApply();
            points.PositionScale = 100;
            Assert.Equal(new[] { 0.0, 0, 5, 0, 0 }, Ys(points));

            points.FilterGain = 0.5;
            points.ApplyGain();
            points.FilterGain = 0;
            Assert.Equal(5.0 / 3, points[2].Y, 6);
            Assert.Equal(0, points[1].Y, 6);
        }

        [Fact]
        public void TimeAdjustMovesEveryPointAndResetDropsIt()
        {
            var points = Points(1, 2, 3);
            points.TimeAdjust = 20;
            Assert.Equal(new[] { 1.0, 1, 1, 2, 3 }, Ys(points));
            points.TimeAdjust = -10;
            Assert.Equal(new[] { 2.0, 3 }, Ys(points));
            points.Reset();
            Assert.Equal(new[] { 1.0, 2, 3 }, Ys(points));

            points.TimeAdjust = -10;
            points.TimeAdjustApply();
            points.TimeAdjust = 0;
            Assert.Equal(new[] { 2.0, 3 }, Ys(points));
            Assert.Equal(new[] { 0.0, 10 }, points.Select(p => p.X));
        }

        [Fact]
        public void PointsAreDeletedInsertedCopiedAndPasted()
        {
            var points = Points(1, 2, 3, 4);
            points[1].IsSelected = true;
            points[2].IsSelected = true;
            Assert.Equal("10-20", points.GetRange());
            points.Copy();
            points.Delete();
            Assert.Equal(new[] { 1.0, 4 }, Ys(points));
            Assert.False(points.HasSelection);

            points.Paste();
            Assert.Equal(new[] { 1.0, 4, 2, 3 }, Ys(points));
            points[0].IsSelected = true;
            points.Insert();
            Assert.Equal(new[] { 1.0, 2.5, 4, 2, 3 }, Ys(points));
        }

        [Fact]
        public void MovingOnePointIsAReplaceThatEditsBuildOn()
        {
            var points = Points(1, 2, 3);
            var changes = new List<NotifyCollectionChangedEventArgs>();
            points.CollectionChanged += (s, e) => changes.Add(e);

            points[1].Y = 7;
            points.Add(1);

            Assert.Equal(NotifyCollectionChangedAction.Replace, changes[0].Action);
            Assert.Equal(1, changes[0].NewStartingIndex);
            Assert.Equal(NotifyCollectionChangedAction.Reset, changes[1].Action);
            Assert.Equal(new[] { 2.0, 8, 4 }, Ys(points));
        }
    }
}

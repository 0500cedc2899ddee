/*
 * Keeps the owning sample series in step with its double sample list. After the base class raises
 * its change notification, the handler updates the owner's point count, X statistics, first
 * timestamp, incremental-update indexes and draw-data flags, then invalidates the chart. The owner
 * is held through a weak reference, so nothing happens once it is collected or if it is not a
 * SampleDataSeries. Add, Remove and Reset each continue by goto into the Replace/Move case, which
 * stores the new count and requests a redraw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// Special Collection for samples with notification features.
    /// </summary>
    public class SampleDoubleCollection : ValueTypeCollection<double>
    {
        public SampleDoubleCollection()
            : base()
        {
        }

        public SampleDoubleCollection(IEnumerable<double> collection)
            : base(collection)
        {
        }

        public SampleDoubleCollection(List<double> list)
            : base(list)
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The base notification is raised before any owner state is touched.
            base.OnCollectionChanged(e);
            if (!m_ownerWeakReference.IsAlive)
                return;

            SampleDataSeries owner = m_ownerWeakReference.Target as SampleDataSeries;
            if (owner == null)
                return;

            // Values are read once up front; firstSampleTimestamp is refreshed after Remove shifts
            // it.
            double samplingFrequency = owner.m_dSamplingFrequency;
            double firstSampleTimestamp = owner.m_dFirstSampleTimeStamp;
            int sampleCount = owner.SamplesDouble.Count;
            var axisX = owner.m_axisX;
            int newLineLastSampleindex = owner.m_iLinePreviousUpdateLastSampleIndex;
            int newPointsLastSampleindex = owner.m_iPointsPreviousUpdateLastSampleIndex;
            bool[] flags = owner.m_aHasPointsChangedSinceLastDrawdataUpdate;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Samples are evenly spaced, so the X range follows from count and frequency.
                    // First timestamp 2.0, 100 Hz and 501 samples give XMax = 2.0 + 500 / 100 =
                    // 7.0. An empty list leaves XMin and XMax as they were.
                    owner.m_stat.PointCount = sampleCount;
                    if (sampleCount > 0)
                    {
                        owner.m_stat.XMin = firstSampleTimestamp;
                        owner.m_stat.XMax = firstSampleTimestamp + (sampleCount - 1) / samplingFrequency;
                    }
                    bool sweepingAxisScrolledForSureThisIsTrue = false;//Sweeping mode, while scrolled during sweeping.
                    //Do not check if the Chart is OK, if the axis is at position greater than maximum (when using sweeping).
                    if (owner.m_chart.IsValidRef() && axisX != null && axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                        sweepingAxisScrolledForSureThisIsTrue = axisX.m_dScrollPos > axisX.m_dMaximum;
                    // Page 0 draw data is marked changed unless a sweeping axis is scrolled past
                    // its maximum; page 1 is always marked.
                    flags[0] = !sweepingAxisScrolledForSureThisIsTrue;
                    flags[1] = true;
                    // Added samples mean the cursor resolver data needs a full rebuild.
                    owner.m_bPointsAddedSinceCursorResolverFullUpdate = true;
                    goto case NotifyCollectionChangedAction.Replace;

                case NotifyCollectionChangedAction.Remove:
                    // Holds the number of removed items. The first timestamp moves on as if the
                    // oldest samples were removed: 50 removed at 100 Hz add 0.5.
                    int removedSampleIndex = e.OldItems.Count;
                    owner.m_stat.PointCount = sampleCount;
                    owner.m_dFirstSampleTimeStamp += removedSampleIndex / samplingFrequency;
                    firstSampleTimestamp = owner.m_dFirstSampleTimeStamp;
                    if (sampleCount > 0)
                    {
                        owner.m_stat.XMin = firstSampleTimestamp;
                        owner.m_stat.XMax = firstSampleTimestamp + (sampleCount - 1) / samplingFrequency;
                    }
                    // The last-update indexes move back by the same count, clamped at 0, so they
                    // stay on the same samples: 120 becomes 70 and 30 becomes 0.
                    newLineLastSampleindex -= removedSampleIndex;
                    if (newLineLastSampleindex < 0)
                        newLineLastSampleindex = 0;
                    owner.m_iLinePreviousUpdateLastSampleIndex = newLineLastSampleindex;

                    newPointsLastSampleindex -= removedSampleIndex;
                    if (newPointsLastSampleindex < 0)
                        newPointsLastSampleindex = 0;
                    owner.m_iPointsPreviousUpdateLastSampleIndex = newPointsLastSampleindex;
                    goto case NotifyCollectionChangedAction.Replace;

                case NotifyCollectionChangedAction.Reset:
                    //Respect if someone's decides to clear sample series after samples were added..
                    if (sampleCount != 0)
                        goto case NotifyCollectionChangedAction.Replace;
                    // Only a truly empty list clears statistics, marks both pages changed, resets
                    // the range-seek starts and frees draw data. Page 0 lists are disposed and
                    // cleared; page 1 lists are only cleared.
                    owner.m_stat.PointCount = 0;
                    owner.m_stat.StatDataValid = false;
                    flags[0] = true;
                    flags[1] = true;
                    owner.m_iPointsLastRangeSeekStartPointIndex0 = 0;
                    owner.m_iPointsLastRangeSeekStartPointIndex1 = 0;
                    owner.FreeDrawData();
                    owner.m_ddLineList0.DisposeAllAndClear();
                    owner.m_ddLineList1.Clear();
                    owner.m_ddPointsList0.DisposeAllAndClear();
                    owner.m_ddPointsList1.Clear();
                    goto case NotifyCollectionChangedAction.Replace;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    // Every action ends here, storing the count the series draws from and
                    // invalidating the chart.
                    owner.m_iActualPointCount = sampleCount;
                    owner.InvalidateChart(32);
                    break;
            }

        }
    }
}

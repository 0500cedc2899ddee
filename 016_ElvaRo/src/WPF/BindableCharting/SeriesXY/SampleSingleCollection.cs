/*
 * Mirrors the double-sample handler for a float sample list. After the base notification it
 * updates the owning sample series' point count, X range, first timestamp, last-update indexes and
 * page flags, then invalidates the chart. The owner comes through a weak reference and must be a
 * SampleDataSeries, or nothing is updated. Add, Remove and Reset jump by goto into the shared
 * Replace/Move case, which records the count and requests a redraw.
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
    public class SampleSingleCollection : ValueTypeCollection<float>
    {
        public SampleSingleCollection()
            : base()
        {
        }

        public SampleSingleCollection(IEnumerable<float> collection)
            : base(collection)
        {
        }

        public SampleSingleCollection(List<float> list)
            : base(list)
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Listeners of the base notification run before the owner's state is adjusted.
            base.OnCollectionChanged(e);
            if (!m_ownerWeakReference.IsAlive)
                return;

            SampleDataSeries owner = m_ownerWeakReference.Target as SampleDataSeries;
            if (owner == null)
                return;

            // The count is read from the owner's float list after the change has been applied.
            int sampleCount = owner.SamplesSingle.Count;
            double samplingFrequency = owner.m_dSamplingFrequency;
            double firstSampleTimestamp = owner.m_dFirstSampleTimeStamp;
            
            var axisX = owner.m_axisX;
            int newLineLastSampleindex = owner.m_iLinePreviousUpdateLastSampleIndex;
            int newPointsLastSampleindex = owner.m_iPointsPreviousUpdateLastSampleIndex;
            bool[] flags = owner.m_aHasPointsChangedSinceLastDrawdataUpdate;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // X statistics come from the even spacing: first timestamp 0, 50 Hz and 101
                    // samples give XMax = 0 + 100 / 50 = 2.0. With no samples, XMin and XMax keep
                    // their old values.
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
                    // Page 1 draw data is always flagged; page 0 is flagged unless a sweeping axis
                    // is scrolled beyond its maximum.
                    flags[0] = !sweepingAxisScrolledForSureThisIsTrue;
                    flags[1] = true;
                    // The cursor resolver must be rebuilt fully after an add.
                    owner.m_bPointsAddedSinceCursorResolverFullUpdate = true;
                    goto case NotifyCollectionChangedAction.Replace;

                case NotifyCollectionChangedAction.Remove:
                    int removedSampleCount = e.OldItems.Count;
                    owner.m_stat.PointCount = sampleCount;
                    // The first timestamp advances as if the removed samples were the oldest ones:
                    // 20 removed at 50 Hz move it on by 0.4.
                    owner.m_dFirstSampleTimeStamp += removedSampleCount / samplingFrequency;
                    firstSampleTimestamp = owner.m_dFirstSampleTimeStamp;
                    if (sampleCount > 0)
                    {
                        owner.m_stat.XMin = firstSampleTimestamp;
                        owner.m_stat.XMax = firstSampleTimestamp + (sampleCount - 1) / samplingFrequency;
                    }
                    // The previous-update indexes shift back by the removed count, clamped at 0:
                    // 45 becomes 25 and 10 becomes 0.
                    newLineLastSampleindex -= removedSampleCount;
                    if (newLineLastSampleindex < 0)
                        newLineLastSampleindex = 0;
                    owner.m_iLinePreviousUpdateLastSampleIndex = newLineLastSampleindex;
                    
                    newPointsLastSampleindex -= removedSampleCount;
                    if (newPointsLastSampleindex < 0)
                        newPointsLastSampleindex = 0;
                    owner.m_iPointsPreviousUpdateLastSampleIndex = newPointsLastSampleindex;
                    goto case NotifyCollectionChangedAction.Replace;

                case NotifyCollectionChangedAction.Reset:
                    //Respect if someone's decides to clear sample series after samples were added..
                    if (sampleCount != 0)
                        goto case NotifyCollectionChangedAction.Replace;
                    // With the list empty, statistics are invalidated, both pages flagged, the
                    // seek starts zeroed, draw data freed and all four draw-data lists cleared.
                    owner.m_stat.PointCount = 0;
                    owner.m_stat.StatDataValid = false;
                    flags[0] = true;
                    flags[1] = true;
                    owner.m_iPointsLastRangeSeekStartPointIndex0 = 0;
                    owner.m_iPointsLastRangeSeekStartPointIndex1 = 0;
                    owner.FreeDrawData();
                    owner.m_ddLineList0.Clear();
                    owner.m_ddLineList1.Clear();
                    owner.m_ddPointsList0.Clear();
                    owner.m_ddPointsList1.Clear();
                    goto case NotifyCollectionChangedAction.Replace;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    // All actions finish here: the series takes the new sample count and the chart
                    // is invalidated.
                    owner.m_iActualPointCount = sampleCount;
                    owner.InvalidateChart(32);
                    break;
            }

        }
    }
}

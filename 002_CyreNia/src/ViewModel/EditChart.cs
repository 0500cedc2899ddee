/*
 * Puts one profile's recorded position series or speed series into edit mode, with one
 * RecordedMarker per data point, and keeps the companion series in step after each change.
 * CreateEditGraph must succeed first. It records the profile ID, whether speed or position is
 * edited, the sample interval and the edited series. Every other editing method returns early
 * while no series is held. Each change rewrites samples or markers and then calls UpdateSpline,
 * which recomputes the other of position and speed plus the spline for that ID. Each batch of
 * changes is bracketed by setting Updating true and then false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Xceed.Wpf.DataGrid;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Axes;
using log4net.Core;
using CyreNia.Model;

namespace CyreNia.ViewModel
{
    public class EditChart : CreateChart
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The series being edited. It is null before CreateEditGraph succeeds and after
        /// DeleteEditGraph.
        /// </summary>
        private SampleDataSeries editSeries;
        private Guid ID;
        /// <summary>
        /// The sample spacing passed to the Utilities conversions. Series frequencies are set to
        /// 1000.0 divided by it.
        /// </summary>
        private int interval = 100;
        private bool isSpeed = false;

        public EditChart()
        {
        }

        public bool CreateEditGraph(RecordedSelectedObservableCollection dataPoints, bool isSpeed, Guid id)
        {
            var src = isSpeed ? GetSpeedSeries(id) : GetRecordedSeries(id);
            // Returns false without changing any state when the profile has no series of the
            // requested kind or no profile.
            if (src == null || !HasProfile(id))
            {
                Log.ErrorFormat("EditChart: CreateEditGraph: the chart holds no {0} series for profile {1}; it has not been loaded.", isSpeed ? "speed" : "recorded", id);
                return false;
            }

            Updating = true;
            ID = id;
            this.isSpeed = isSpeed;
            editSeries = src;

            editSeries.PointsVisible = false;
            editSeries.SamplesDouble = dataPoints.Select(x => x.Y).ToArray();
            editSeries.Visible = true;

            // An Interval of 100 gives a frequency of 10. Because 1000.0 is a double, an Interval
            // of 0 gives infinity instead of throwing.
            editSeries.SamplingFrequency =  1000.0 / dataPoints.Interval;
            interval = dataPoints.Interval;
            bool changeMarkerAllowUserInteraction = true;

            // When a filter gain is set, every marker is created with user interaction turned off.
            if (dataPoints.FilterGain > 0)
                changeMarkerAllowUserInteraction = false;

            editSeries.SeriesEventMarkers.Clear();

            // Marker i is built from point i, so marker and sample indexes line up;
            // ChangeEditValue and ChangeEditSelection rely on this.
            for (int i = 0; i < dataPoints.Count; i++)
            {
                SeriesEventMarker em1 = new RecordedMarker(editSeries, dataPoints[i], chart);
                em1.AllowUserInteraction = changeMarkerAllowUserInteraction;

                editSeries.SeriesEventMarkers.Add(em1);
            }

            UpdateSpline();

            Updating = false;
            return true;
        }

        public SampleDataSeries EditPositionSeries
        {
            get { return GetRecordedSeries(ID); }
        }
        
        public SampleDataSeries SplinePositionSeries
        {
            get 
            {
                // Returns null instead of indexing when no spline series exists for the current
                // ID.
                if (!splineSeries.ContainsKey(ID))
                    return null;
                else
                    return splineSeries[ID];
            }
        }

        /// <summary>
        /// Reloads samples and markers from a new point collection into the series chosen by
        /// CreateEditGraph. Interaction is turned on for every new marker here, whatever the
        /// FilterGain.
        /// </summary>
        public void UpdateEditChart(RecordedSelectedObservableCollection dataPoints)
        {
            if (editSeries == null)
                return;

            Updating = true;
            interval = dataPoints.Interval;

            editSeries.SamplingFrequency = 1000.0 / dataPoints.Interval;
            editSeries.SamplesDouble = dataPoints.Select(x => x.Y).ToArray();

            editSeries.SeriesEventMarkers.Clear();

            for (int i = 0; i < dataPoints.Count; i++)
            {
                SeriesEventMarker em1 = new RecordedMarker(editSeries, dataPoints[i], chart);
                em1.AllowUserInteraction = true;

                editSeries.SeriesEventMarkers.Add(em1);
            }

            UpdateSpline();

            Updating = false;
        }

        public void ChangeEditValue(int index, double value)
        {
            // An empty marker list or an index outside it leaves everything unchanged.
            if (editSeries == null || editSeries.SeriesEventMarkers == null || editSeries.SeriesEventMarkers.Count == 0 ||
                index < 0 || index >= editSeries.SeriesEventMarkers.Count)
                return;

            Updating = true;

            editSeries.SeriesEventMarkers[index].YValue = value;

            // The sample array is written in place, so InvalidateData follows to tell the series
            // its data changed.
            if (editSeries.SamplesDouble != null && index < editSeries.SamplesDouble.Length)
            {
                editSeries.SamplesDouble[index] = value;
                editSeries.InvalidateData();
            }

            UpdateSpline();

            Updating = false;
        }

        public void ClearEditGraph()
        {
            if (editSeries == null)
                return;

            Updating = true;

            if (editSeries.SeriesEventMarkers != null)
                editSeries.SeriesEventMarkers.Clear();
            
            Updating = false;
        }

        public void ChangeEditSelection(List<DataGridPoint> changedList)
        {
            if (editSeries == null)
                return;

            Updating = true;

            foreach (DataGridPoint point in changedList)
            {
                // Treats point.X as a time and converts it to a sample index. With X = 300 and a
                // frequency of 10, 300 / 1000 * 10 = 3.
                int index = (int)Math.Round(point.X / 1000.0 * editSeries.SamplingFrequency);
                if (index >= 0 && index < editSeries.SeriesEventMarkers.Count)
                {
                    (editSeries.SeriesEventMarkers[index] as RecordedMarker).IsSelected = point.IsSelected;
                }
            }

            UpdateSpline();

            Updating = false;
        }

        /// <summary>
        /// After this, every editing method returns early until CreateEditGraph runs again. The
        /// derived series keep their current data.
        /// </summary>
        public void DeleteEditGraph()
        {
            if (editSeries == null)
                return;

            Updating = true;

            ClearEditGraph();
            editSeries = null;
            
            Updating = false;
        }

        /// <summary>
        /// Needs recordedSeries, speedSeries and splineSeries to each hold an entry for ID.
        /// </summary>
        void UpdateSpline()
        {
            // An empty edit clears the position, speed and spline series for the profile instead
            // of deriving anything.
            if (editSeries.SamplesDouble.Length == 0)
            {
                recordedSeries[ID].Clear();
                speedSeries[ID].Clear();
                splineSeries[ID].Clear();
                return;
            }

            if (isSpeed)
            {
                // Position is rebuilt from the edited speed. It starts at the existing first
                // position sample, or at 0 when there is none.
                if (recordedSeries[ID].SamplesDouble.Length != 0)
                    recordedSeries[ID].SamplesDouble = Utilities.SetPositionFromSpeed(editSeries.SamplesDouble,
                        recordedSeries[ID].SamplesDouble[0], interval);
                else
                    recordedSeries[ID].SamplesDouble = Utilities.SetPositionFromSpeed(editSeries.SamplesDouble, 0, interval);
            }
            else
                speedSeries[ID].SamplesDouble = Utilities.SetSpeedFromPosition(editSeries.SamplesDouble, interval);

            recordedSeries[ID].SamplingFrequency = editSeries.SamplingFrequency;
            speedSeries[ID].SamplingFrequency = editSeries.SamplingFrequency;

            // With fewer than two position samples no spline is built; the spline series gets the
            // position samples directly.
            if (recordedSeries[ID].SamplesDouble.Length < 2)
            {
                splineSeries[ID].SamplesDouble = recordedSeries[ID].SamplesDouble;
                return;
            }

            splineSeries[ID].SamplesDouble = Utilities.CreateSplineData(recordedSeries[ID].SamplesDouble, interval);
        }
    }
}

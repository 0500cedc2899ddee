/*
 * Shows live recording data for a profile on the inherited chart series. CreateRecordingGraphs
 * clears the position, spline, speed and torque series and sets their frequency from the sample
 * interval. AddSample then appends each batch and, depending on Fit, rescales the Y axes and
 * extends or scrolls the X axis to the newest sample. Mouse-over handlers attached per profile
 * make a speed or torque series title visible only while the pointer is over it.
 * FadeBackgroundGraphs changes the transparency of a profile's other lines.
 */
using System;
using GalaSoft.MvvmLight;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using CyreNia.Model;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System.Windows.Input;
using ElvaRo.WPF.Charting.Titles;
using log4net;
using Xceed.Wpf.DataGrid;
using ElvaRo.WPF.Charting;
using CyreNia.Services;
using GalaSoft.MvvmLight.Messaging;

namespace CyreNia.ViewModel
{
    public class RecordChart : EditChart
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public RecordChart()
        {
            // FitY is the default, so the Y axes follow each sample while the X axis scrolls.
            Fit = FitTypes.FitY;
        }

        /// <summary>
        /// FitToScreen rescales the Y axes and the X maximum on every sample. FitY rescales the Y
        /// axes and scrolls the X axis. Any other value only extends and scrolls the X axis.
        /// </summary>
        public FitTypes Fit { get; set; }

        public void CreateRecordingGraphs(Profile profile, double interval)
        {
            var id = profile.Id;

            // A profile without a position series is skipped entirely, including its speed and
            // torque series.
            if (!recordedSeries.ContainsKey(id))
                return;

            // An interval of 50 gives a sampling frequency of 20.
            double samplingFrequency = 1000.0 / interval;

            Updating = true;

            recordedSeries[id].Clear();
            recordedSeries[id].SamplingFrequency = samplingFrequency;

            if (splineSeries.ContainsKey(id))
                splineSeries[id].Clear();

            if (speedSeries.ContainsKey(id))
            {
                speedSeries[id].Clear();
                speedSeries[id].SamplingFrequency = samplingFrequency;
            }

            if (torqueSeries.ContainsKey(id))
            {
                torqueSeries[id].Clear();
                torqueSeries[id].SamplingFrequency = samplingFrequency;
            }

            Updating = false;
        }

        public void AttachRecordedTitleEvents(Guid id)
        {
            if (speedSeries.ContainsKey(id))
            {
                speedSeries[id].AllowUserInteraction = true;
                speedSeries[id].MouseOverOn += RecordingSeries_MouseOverOn;
                speedSeries[id].MouseOverOff += RecordingSeries_MouseOverOff;
            }

            if (torqueSeries.ContainsKey(id))
            {
                torqueSeries[id].AllowUserInteraction = true;
                torqueSeries[id].MouseOverOn += RecordingSeries_MouseOverOn;
                torqueSeries[id].MouseOverOff += RecordingSeries_MouseOverOff;
            }
        }

        public void DetachRecordedTitleEvents(Guid id)
        {
            if (speedSeries.ContainsKey(id))
            {
                speedSeries[id].AllowUserInteraction = true;
                speedSeries[id].MouseOverOn -= RecordingSeries_MouseOverOn;
                speedSeries[id].MouseOverOff -= RecordingSeries_MouseOverOff;
            }

            if (torqueSeries.ContainsKey(id))
            {
                torqueSeries[id].AllowUserInteraction = false;
                torqueSeries[id].MouseOverOn -= RecordingSeries_MouseOverOn;
                torqueSeries[id].MouseOverOff -= RecordingSeries_MouseOverOff;
            }
        }

        void RecordingSeries_MouseOverOn(object sender, MouseEventArgs e)
        {
            // The pattern match ignores events whose sender is not a SampleDataSeries.
            if (!(sender is SampleDataSeries ss))
                return;

            ss.Title.Visible = true;
        }

        void RecordingSeries_MouseOverOff(object sender, MouseEventArgs e)
        {
            if (!(sender is SampleDataSeries ss))
                return;

            ss.Title.Visible = false;
        }

        /// <summary>
        /// Each existing line colour is passed through Utilities.SetTransparency with a. Speed and
        /// torque series are not touched.
        /// </summary>
        public void FadeBackgroundGraphs(byte a, Guid id)
        {
            if (fixedIntervalSeries.ContainsKey(id))
                fixedIntervalSeries[id].LineStyle.Color = Utilities.SetTransparency(a, fixedIntervalSeries[id].LineStyle.Color);

            if (fixedIntervalMarkers.ContainsKey(id))
                fixedIntervalMarkers[id].LineStyle.Color = Utilities.SetTransparency(a, fixedIntervalMarkers[id].LineStyle.Color);

            if (recordedSeries.ContainsKey(id))
                recordedSeries[id].LineStyle.Color = Utilities.SetTransparency(a, recordedSeries[id].LineStyle.Color);

            if (splineSeries.ContainsKey(id))
                splineSeries[id].LineStyle.Color = Utilities.SetTransparency(a, splineSeries[id].LineStyle.Color);
        }

        /// <summary>
        /// Starting and stopping both move the cursor back to 0.
        /// </summary>
        public void StartRecording()
        {
            SetCursorPosition(0);
        }

        public void StopRecording()
        {
            SetCursorPosition(0);
        }

        /// <summary>
        /// Appends the three arrays to the profile's series. index divided by the sampling
        /// frequency gives the time used for the X axis.
        /// </summary>
        public void AddSample(Profile profile, double[] position, double[] speed, double[] torque, int index)
        {
            if (!recordedSeries.ContainsKey(profile.Id))
                return;

            var id = profile.Id;

            Updating = true;

            if (recordedSeries.ContainsKey(id))
                recordedSeries[id].AddSamples(position, false);

            if (speedSeries.ContainsKey(id))
                speedSeries[id].AddSamples(speed, false);

            if (torqueSeries.ContainsKey(id))
                torqueSeries[id].AddSamples(torque, false);

            // Both fitting branches read element 0 of every array and index the speed and torque
            // series directly. So the arrays must be non-empty and those series present for the
            // profile.
            if (Fit.Equals(FitTypes.FitToScreen))
            {
                FitValue(position[0], View.YAxes[recordedSeries[id].AssignYAxisIndex]);
                FitValue(speed[0], View.YAxes[speedSeries[id].AssignYAxisIndex]);
                FitValue(torque[0], View.YAxes[torqueSeries[id].AssignYAxisIndex]);
                // Sets the X maximum 10% past the current time. Index 200 at frequency 10 gives 20
                // * 1.1 = 22.
                chart.ViewXY.XAxes[0].Maximum = index / recordedSeries[id].SamplingFrequency * 1.1;
                UpdateSplitterPositions();
            }
            else
            {
                if (Fit.Equals(FitTypes.FitY))
                {
                    FitValue(position[0], View.YAxes[recordedSeries[id].AssignYAxisIndex]);
                    FitValue(speed[0], View.YAxes[speedSeries[id].AssignYAxisIndex]);
                    FitValue(torque[0], View.YAxes[torqueSeries[id].AssignYAxisIndex]);
                    UpdateSplitterPositions();
                }
                chart.ViewXY.XAxes[0].Maximum = index / recordedSeries[id].SamplingFrequency * 1.1;
                // Scrolling to index / frequency, 20 for the numbers above, keeps the newest
                // sample in view.
                chart.ViewXY.XAxes[0].ScrollPosition = index / recordedSeries[id].SamplingFrequency;
            }

            Updating = false;
        }

        public void ClearRecordingGraphs(Guid id)
        {

        }
    }
}

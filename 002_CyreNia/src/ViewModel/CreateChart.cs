/*
 * Plots each motion profile as four sample series keyed by profile id: spline and recorded curves
 * share a position Y axis, while speed and torque each have their own axis in a separate segment.
 * LoadShow and LoadProfile rebuild the Y axes through LoadProfileBase and fill the series from the
 * profile. They then fit the X and Y ranges and refresh the cursor, splitters and legends. For a
 * loaded show, the first profile's motor stream is passed to the UI thread to move the line cursor
 * live. Axis property changes drive recoloring and motor resubscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using CoolMuscle;
using CoolMuscle.Communication;
using CoolMuscle.Constants;
using GalaSoft.MvvmLight.Messaging;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using log4net;
using CyreNia.Model;
using CyreNia.Properties;
using Axis = CyreNia.Model.Axis;

namespace CyreNia.ViewModel
{
    /// <summary>
    /// Works on the inherited chart, View, Updating flag and segment indexes. On top of them it
    /// keeps the per-profile series dictionaries and the state for the live cursor feed.
    /// </summary>
    public class CreateChart : ChartBase
    {
        #region private members

        /// <summary>
        /// logger object
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(CreateChart));

        /// <summary>
        /// The parameter order matches FeedNewDataToChart, not the motor event, which passes time
        /// first. Motor_receivedStream reorders the values when it invokes this.
        /// </summary>
        private delegate void ChartUpdateFromThreadHandler(int position, int speed, int torque, int time);

        /// <summary>
        /// Holds the axes hooked to Axis_PropertyChanged. It is kept free of duplicates so
        /// UnsubscribeAxes detaches each axis once.
        /// </summary>
        private readonly List<Axis> subscribedAxes = new List<Axis>();
        #endregion

        #region protected fields

        // profile id, series
        protected Dictionary<Guid, SampleDataSeries> fixedIntervalSeries;
        /// <summary>
        /// Holds down-sampled copies of the fixed-interval series, one sample every MarkerInterval
        /// samples (see LoadFisMarkerData).
        /// </summary>
        protected Dictionary<Guid, SampleDataSeries> fixedIntervalMarkers;
        /// <summary>
        /// Recorded samples are attached to the same Y axis as the spline series with the same id,
        /// so the two curves overlay each other.
        /// </summary>
        protected Dictionary<Guid, SampleDataSeries> recordedSeries;
        /// <summary>
        /// The spline curve comes from Utilities.CreateSplineData at a sampling frequency of 1000.
        /// HasProfile tests for an entry here together with an entry in recordedSeries.
        /// </summary>
        protected Dictionary<Guid, SampleDataSeries> splineSeries;
        /// <summary>
        /// Each profile's speed series has its own Y axis in the speed segment.
        /// </summary>
        protected Dictionary<Guid, SampleDataSeries> speedSeries;
        /// <summary>
        /// Each profile's torque series has its own Y axis in the torque segment.
        /// </summary>
        protected Dictionary<Guid, SampleDataSeries> torqueSeries;

        protected bool inRecording;

        #endregion

        /// <summary>
        /// When false, Motor_receivedStream drops every motor sample and the cursor stops following
        /// the motor.
        /// </summary>
        public bool inCreate = true;
        /// <summary>
        /// -1 means no sample has arrived since the last reset. The first sample after that
        /// captures the cursor start and announces the show start. The field is only compared with
        /// -1; the stored time takes no part in the cursor math.
        /// </summary>
        protected int firstTime = -1;
        /// <summary>
        /// Holds the show last passed to LoadShow. Only its first profile's motor is subscribed for
        /// streaming.
        /// </summary>
        private Show selectedShow;
        /// <summary>
        /// True while the stream and property handlers are attached to that motor. subscribeMotor
        /// checks it so the handlers are not attached twice.
        /// </summary>
        private bool mSubscribed;
        private ChartUpdateFromThreadHandler chartUpdateHandler;
        /// <summary>
        /// Holds the cursor X value at the start of a stream. Each sample puts the cursor at this
        /// value plus the sample time divided by 1000.
        /// </summary>
        private double cursorStartTime;

        #region constructor
        public CreateChart() : base()
        {
            fixedIntervalSeries = new Dictionary<Guid, SampleDataSeries>();
            fixedIntervalMarkers = new Dictionary<Guid, SampleDataSeries>();
            recordedSeries = new Dictionary<Guid, SampleDataSeries>();
            splineSeries = new Dictionary<Guid, SampleDataSeries>();
            speedSeries = new Dictionary<Guid, SampleDataSeries>();
            torqueSeries = new Dictionary<Guid, SampleDataSeries>();
        }
        #endregion
        #region protected properties
        /// <summary>
        /// The cast yields null if the segment at that index is not a CreateSegment. The index must
        /// also exist in AxisLayout.Segments for the getter of ShowSpeedAxis to work.
        /// </summary>
        private CreateSegment speedSegment => (View.AxisLayout.Segments[speedSegmentIndex] as CreateSegment);
        private CreateSegment torqueSegment => (View.AxisLayout.Segments[torqueSegmentIndex] as CreateSegment);
        public bool ShowSpeedAxis
        {
            get { return speedSegment.ShowSegment; }
            // The setter routes through the inherited ShowSegment/HideSegment, while the getter
            // reads the flag back from the segment itself.
            set { if (value == true) ShowSegment(speedSegmentIndex); else HideSegment(speedSegmentIndex); }
        }

        public bool ShowTorqueAxis
        {
            get { return torqueSegment.ShowSegment; }
            // Setting true shows the torque segment and false hides it. LoadShow and LoadProfile
            // set it false after each profile's base series are built.
            set { if (value == true) ShowSegment(torqueSegmentIndex); else HideSegment(torqueSegmentIndex); }
        }
        #endregion
        #region destructor

        /// <summary>
        /// Unloads all series and handlers only on explicit disposal. The disposing=false path
        /// skips UnLoad because it touches other managed objects, as the dispose pattern requires.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) UnLoad();

            base.Dispose(disposing);
        }

        #endregion
        #region Load
        #region Show
        /// <summary>
        /// Clears the chart and loads the new Show data into the chart.
        /// </summary>
        public void LoadShow(Show show)
        {
            // detach from the motor of the previously loaded show
            if (this.selectedShow != null && this.selectedShow.Profiles.Count > 0 && this.selectedShow.Profiles[0].Axis.Motor != null)
            {
                // Detach before selectedShow is replaced, because afterwards the old motor can no
                // longer be reached through it. Its samples would otherwise keep moving the
                // cursor.
                this.selectedShow.Profiles[0].Axis.Motor.receivedStream -= Motor_receivedStream;
                this.selectedShow.Profiles[0].Axis.Motor.PropertyChanged -= Motor_PropertyChanged;
            }
            // Reset here so either the block below or a later subscribeMotor call attaches the
            // handlers afresh.
            this.mSubscribed = false;

            // store show for messages
            this.selectedShow = show;

            // suspend events
            Updating = true;

            // clear chart
            ViewXY v = chart.ViewXY;
            // Each Y axis is disposed and then the collection is emptied. LoadProfileBase then
            // appends three axes per profile, so indexes restart at 0 with the first profile.
            foreach (var a in v.YAxes)
            {
                a.Dispose();
            }
            v.YAxes.Clear();

            // load profiles
            foreach (var profile in show.Profiles)
            {
                // This is set on every pass, but always to the show name, so the title does not
                // depend on how many profiles there are.
                this.chart.Title.Text = show.Name;
                // store profile
                Guid id;
                // The profile id is stamped onto the axis so that SetColors, triggered by a color
                // change, can find this profile's series from the axis alone.
                profile.Axis.ProfileID = id = profile.Id;

                // subscribe to axis property changed event
                SubscribeAxis(profile.Axis);

                // load base series
                LoadProfileBase(profile);

                // show the speed axis, hide the torque axis
                ShowSpeedAxis = true;
                // Both setters act on shared segments rather than per-profile ones. After the
                // loop, speed is shown and torque is hidden whatever the profile count.
                ShowTorqueAxis = false;
                
                // LoadProfileBase has just created the spline series, so the ContainsKey guard in
                // LoadProfileSplineData passes and the spline is computed from the profile.
                LoadProfileSplineData(profile);

                // These repeat the title settings from LoadProfileBase and put the spline into
                // legend box 0.
                splineSeries[id].Title.Text = profile.Name;
                splineSeries[id].Title.Visible = false;
                splineSeries[id].LegendBoxIndex = 0;

                // Fills the recorded, speed and torque samples. When the spline source is
                // Recorded, it rebuilds the spline a second time.
                LoadAllRecordedData(profile);
            }

            // create y axes and markers
            if (show.Profiles.Count > 0)
            {
                // Only the first profile's motor drives the cursor. If it has no motor now,
                // subscription happens later through Axis_PropertyChanged when IsConnected
                // changes.
                if (show.Profiles[0].Axis.Motor != null)
                {
                    show.Profiles[0].Axis.Motor.receivedStream += Motor_receivedStream;
                    show.Profiles[0].Axis.Motor.PropertyChanged += Motor_PropertyChanged;
                    this.mSubscribed = true;
                }
            }
            else
            {
                // With no profiles, the loop above added no Y axes, so generic ones are created in
                // their place.
                CreateGenericYAxes();
            }

            // create cursor legends
            CreateCursorLegends();
            // With profiles loaded, index 0 is the first profile's position axis and index 1 its
            // speed axis. This follows the order in which LoadProfileBase appends axes.
            chart.ViewXY.ConstantLines[0].AssignYAxisIndex = 0;
            chart.ViewXY.ConstantLines[1].AssignYAxisIndex = 1;

            // set ranges
            SetRanges(show);

            // These run after SetRanges, so they work from the fitted axis ranges rather than the
            // temporary 0..10 ones.
            UpdateSplitterPositions();
            // Re-evaluates the cursor at its current X so the cursor legends pick up values from
            // the newly loaded series.
            UpdateCursor(chart.ViewXY.LineSeriesCursors[0].ValueAtXAxis);
            UpdateCursorLegendPositions();


            // continue events
            Updating = false;
        }
        #endregion


        /// <summary>
        /// Clears the chart and loads the new profile data into the chart.
        /// </summary>
        public void LoadProfile(Profile profile)
        {
            // suspend events
            Updating = true;

            // clear chart
            ViewXY v = chart.ViewXY;
            // Same sequence as LoadShow but for a single profile. No motor is subscribed here, and
            // the X range comes from the profile's own MaxX.
            foreach (var a in v.YAxes)
            {
                a.Dispose();
            }
            v.YAxes.Clear();

            // The chart title becomes the profile name, whereas LoadShow uses the show name.
            this.chart.Title.Text = profile.Name;
            // store profile
            Guid id;
            profile.Axis.ProfileID = id = profile.Id;

            // subscribe to axis property changed event
            SubscribeAxis(profile.Axis);

            // load base series
            LoadProfileBase(profile);

            // show the speed axis, hide the torque axis
            ShowSpeedAxis = true;
            ShowTorqueAxis = false;

            LoadProfileSplineData(profile);

            splineSeries[id].Title.Text = profile.Name;
            splineSeries[id].Title.Visible = false;
            splineSeries[id].LegendBoxIndex = 0;

            LoadAllRecordedData(profile);

            // create cursor legends
            CreateCursorLegends();
            // The same axis pairing as in LoadShow: position axis 0 and speed axis 1 of the
            // profile just built.
            chart.ViewXY.ConstantLines[0].AssignYAxisIndex = 0;
            chart.ViewXY.ConstantLines[1].AssignYAxisIndex = 1;

            // set ranges
            SetRanges(profile);

            UpdateSplitterPositions();
            UpdateCursor(chart.ViewXY.LineSeriesCursors[0].ValueAtXAxis);
            UpdateCursorLegendPositions();


            // continue events
            Updating = false;
        }


        #region event subscripton

        /// <summary>
        /// Removing the handler before adding it keeps at most one Axis_PropertyChanged handler per
        /// axis, even when a profile is loaded again. Null axes are ignored.
        /// </summary>
        private void SubscribeAxis(Axis axis)
        {
            if (axis == null) return;
            axis.PropertyChanged -= Axis_PropertyChanged;
            axis.PropertyChanged += Axis_PropertyChanged;

            // check for axis
            if (subscribedAxes.Any(a => a == axis) == false)
            {
                // add axis to subscribed axes
                subscribedAxes.Add(axis);
            }
        }

        /// <summary>
        /// UnLoad() calls this to detach every axis that SubscribeAxis recorded, then forget them
        /// all.
        /// </summary>
        private void UnsubscribeAxes()
        {
            // remove property changed from all subscribed axes
            foreach (var axis in this.subscribedAxes)
            {
                axis.PropertyChanged -= Axis_PropertyChanged;
            }

            // clear subscription list
            this.subscribedAxes.Clear();
        }

        /// <summary>
        /// UnLoad(profile) calls this. RemoveAll matches the axis by reference.
        /// </summary>
        private void UnsubscribeAxis(Axis axis)
        {
            if (axis == null) return;
            axis.PropertyChanged -= Axis_PropertyChanged;
            this.subscribedAxes.RemoveAll(a => a == axis);
        }

        /// <summary>
        /// A connection change affects the motor subscription only for the first profile of the
        /// selected show. A color change on any subscribed axis recolors that profile's series and
        /// Y axes.
        /// </summary>
        private void Axis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Axis axis = sender as Axis;
            switch (e.PropertyName)
            {
                case nameof(Axis.IsConnected):
                    if (this.selectedShow != null && this.selectedShow.Profiles.Count > 0 && axis == selectedShow.Profiles[0].Axis)
                    {
                        this.subscribeMotor(axis);
                    }
                    break;
                case nameof(Axis.Color):
                    this.SetColors(axis);
                    break;
            }
        }



        /// <summary>
        /// Keeps the handlers in step with IsConnected. A disconnect detaches them; a connect
        /// attaches them only when mSubscribed is false. mSubscribed then mirrors IsConnected.
        /// Example: connect, connect, disconnect leaves one attachment after the second call and
        /// none after the third.
        /// </summary>
        private void subscribeMotor(Axis axis)
        {
            if (axis.Motor != null)
            {
                // unsubscribe/subscribe for data from motor
                if (axis.IsConnected == false)
                {
                    axis.Motor.receivedStream -= Motor_receivedStream;
                    axis.Motor.PropertyChanged -= Motor_PropertyChanged;
                }
                else
                {
                    // check if already subscribed
                    if (this.mSubscribed == false)
                    {
                        axis.Motor.receivedStream += Motor_receivedStream;
                        axis.Motor.PropertyChanged += Motor_PropertyChanged;
                    }
                }

                this.mSubscribed = axis.IsConnected;
            }
        }

        /// <summary>
        /// When spline streaming starts, this re-arms the first-sample logic and records the
        /// cursor's current X as the start for the new stream.
        /// </summary>
        private void Motor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MotorConnection.SplineStreaming) && (sender as MotorConnection).SplineStreaming)
            {
                firstTime = -1;
                cursorStartTime = chart.ViewXY.LineSeriesCursors[0].ValueAtXAxis;
            }
        }

        /// <summary>
        /// used to handle stream feedback from the motor
        /// </summary>
        private void Motor_receivedStream(int time, int position, int speed, int torque, int id)
        {
            // Samples are dropped unless the chart is in create mode.
            if (this.inCreate == false)
            {
                return;
            }
            
            try
            {
                // Dispatcher.Invoke is synchronous, so the motor callback blocks until the UI
                // thread has moved the cursor. Input priority runs it ahead of lower-priority
                // dispatcher work. Time is passed last to match the delegate signature.
                chartUpdateHandler =
                    new ChartUpdateFromThreadHandler(this.FeedNewDataToChart);
                Application.Current.Dispatcher.Invoke(chartUpdateHandler, DispatcherPriority.Input,
                    position, speed, torque, time);
            }
            catch
            {
                // Any exception from the dispatch, including one thrown inside FeedNewDataToChart,
                // is caught and written to the console. That sample is skipped and the callback
                // returns normally.
                System.Console.WriteLine("Graph Exception");
            }
        }

        /// <summary>
        /// Moving the cursor by hand also moves the stream start and re-arms the first-sample
        /// logic, so the next streamed sample continues from the new position.
        /// </summary>
        protected void SetCursorPosition(double position)
        {
            Updating = true;
            chart.ViewXY.LineSeriesCursors[0].ValueAtXAxis = cursorStartTime = position;
            firstTime = -1;
            Updating = false;
        }

        /// <summary>
        /// Worked example: the cursor is at 2.0 when the first sample arrives, so cursorStartTime
        /// becomes 2.0. A sample with time 1500 then puts the cursor at 2.0 + 1.5 = 3.5. Time is
        /// used as given, not relative to firstTime: if the first sample's time is 500, the cursor
        /// starts at 2.5.
        /// </summary>
        private void FeedNewDataToChart(int position, int speed, int torque, int time)
        {
            Updating = true;
            
            if (firstTime == -1)
            {
                firstTime = time;
                cursorStartTime = chart.ViewXY.LineSeriesCursors[0].ValueAtXAxis;
                
                // Sent once per stream, on the first sample after firstTime was reset to -1.
                Messenger.Default.Send(new ShowStartedMessage());
            }

            // Dividing by 1000.0 keeps the fraction; integer division would turn 1500 into 1.
            double t = time / 1000.0;
            chart.ViewXY.LineSeriesCursors[0].ValueAtXAxis = cursorStartTime + t;
            
            Updating = false;
        }
        #endregion

        /// <summary>
        /// Hides the series title when the mouse leaves the series. Senders that are not a
        /// SampleDataSeries are ignored.
        /// </summary>
        private void Title_MouseOverOff(object sender, MouseEventArgs e)
        {
            SampleDataSeries s = sender as SampleDataSeries;

            if (s == null) return;
            s.Title.Visible = false;
        }

        /// <summary>
        /// Shows the series title while the mouse is over the series.
        /// </summary>
        private void Title_MouseOverOn(object sender, MouseEventArgs e)
        {
            SampleDataSeries s = sender as SampleDataSeries;

            if (s == null) return;
            s.Title.Visible = true;
        }

        /// <summary>
        /// Skips profiles whose recorded or spline series are not loaded. The recorded overlay is
        /// made transparent so only the spline shows in the profile color, and each series' Y axis
        /// takes the same color.
        /// </summary>
        public void SetColors(Axis axis)
        {
            Guid id = axis.ProfileID;
            if (HasProfile(id) == false) return;

            Updating = true;

            UpdateColors(splineSeries[id], axis.Color);
            // Transparent hides the recorded curve behind the spline. ShowRecordedSeriesLine
            // reverses this.
            UpdateColors(recordedSeries[id], Transparent);
            UpdateColors(speedSeries[id], axis.Color);
            UpdateColors(torqueSeries[id], axis.Color);

            // The spline and recorded series share one Y axis, so coloring the spline's axis
            // covers both curves.
            SetYAxisColor(splineSeries[id], axis.Color);
            SetYAxisColor(speedSeries[id], axis.Color);
            SetYAxisColor(torqueSeries[id], axis.Color);

            Updating = false;
        }

        public bool HasProfile(Guid id)
        {
            // Only the recorded and spline series are tested. Speed and torque are created
            // alongside them in LoadProfileBase, so SetColors indexes all four after this check.
            return recordedSeries.ContainsKey(id) && splineSeries.ContainsKey(id);
        }

        /// <summary>
        /// Swaps the colors set by SetColors: the spline becomes transparent and the recorded curve
        /// takes the profile color.
        /// </summary>
        public void ShowRecordedSeriesLine(Profile profile)
        {
            if (HasProfile(profile.Id) == false)
            {
                return;
            }
            
            UpdateColors(splineSeries[profile.Id], Transparent);
            UpdateColors(recordedSeries[profile.Id], profile.Axis.Color);
        }

        /// <summary>
        /// AssignYAxisIndex is a position in YAxes, so this colors whichever axis currently sits at
        /// that index.
        /// </summary>
        private void SetYAxisColor(SampleDataSeries sds, Color color)
        {
            chart.ViewXY.YAxes[sds.AssignYAxisIndex].AxisColor = color;
        }

        /// <summary>
        /// sets the ranges of the x, y, position, speed, torque axes.
        /// </summary>
        public void SetRanges(Show show)
        {
            // suspend events
            Updating = true;

            // set x axis range
            chart.ViewXY.XAxes[0].RangeRevertMinimum = 0;

            // Falls back to Settings.Default.ChartTime when there is no show or no profile reports
            // HasData, so an empty chart still gets a time window. Otherwise the show's MaxX is
            // used.
            chart.ViewXY.XAxes[0].RangeRevertMaximum = show == null || show.Profiles.Count(x => x.HasData()) <= 0
               ? Settings.Default.ChartTime
               : show.MaxX;
            // The visible X range is set to the same 0..max as the revert values assigned above.
            chart.ViewXY.XAxes[0].SetRange(0, chart.ViewXY.XAxes[0].RangeRevertMaximum);

            chart.ViewXY.XAxes[0].ScrollPosition = 0;

            // set min, max position
            SetPositionRange();

            // set_min,max speed
            SetSpeedRange();

            // set min,max torque
            SetTorqueRange();

            // hide segment markers
            if (chart.ViewXY.YAxes.Count > 3)
            {
                // Only axes 0 and 1 keep their major grid. One profile gives exactly 3 axes, so
                // nothing is hidden and the torque axis keeps its grid. Two profiles give 6 axes
                // and hide indexes 2 to 5.
                for (int i = 2; i < chart.ViewXY.YAxes.Count; i++)
                {
                    chart.ViewXY.YAxes[i].MajorGrid.Visible = false;
                }
            }

            // continue events
            Updating = false;
        }

        public void SetRanges(Profile profile)
        {
            // suspend events
            Updating = true;

            // set x axis range
            chart.ViewXY.XAxes[0].RangeRevertMinimum = 0;
            // Unlike SetRanges(Show), there is no ChartTime fallback; the range is always
            // 0..profile.MaxX.
            chart.ViewXY.XAxes[0].RangeRevertMaximum = profile.MaxX;
            chart.ViewXY.XAxes[0].SetRange(0, chart.ViewXY.XAxes[0].RangeRevertMaximum);
            chart.ViewXY.XAxes[0].ScrollPosition = 0;

            // set min, max position
            SetPositionRange(profile);

            // set_min,max speed
            SetSpeedRange(profile);

            // set min,max torque
            SetTorqueRange(profile);

            // hide segment markers
            if (chart.ViewXY.YAxes.Count > 3)
            {
                // Same grid rule as SetRanges(Show): the grid is hidden from index 2 up only when
                // there are more than 3 Y axes.
                for (int i = 2; i < chart.ViewXY.YAxes.Count; i++)
                {
                    chart.ViewXY.YAxes[i].MajorGrid.Visible = false;
                }
            }

            // continue events
            Updating = false;
        }

        /// <summary>
        /// Fits each spline's Y axis to that spline's own min and max over its full X extent,
        /// setting both the revert and visible ranges. The recorded curve on the same axis does not
        /// widen the range.
        /// </summary>
        public void SetPositionRange()
        {
            // get chart
            ViewXY view = chart.ViewXY;

            foreach (var sds in this.splineSeries.Values)
            {
                AxisY y; // axis

                double min, max; // min max

                // get start and end
                double start, end;
                // get axis
                y = view.YAxes[sds.AssignYAxisIndex];

                // GetXMinMax gives the series' first and last X, so the Y search below spans every
                // sample.
                sds.GetXMinMax(out start, out end);

                // An empty spline gets the range 0..0 instead of a search over no samples.
                if (sds.PointCount == 0)
                {
                    min = max = 0;
                }
                else
                {
                    sds.GetMinMaxFromXRange(out min, out max, start, end);
                }

                // set axis revert ranges
                y.RangeRevertMinimum = min;
                y.RangeRevertMaximum = max;

                // set axis
                y.SetRange(min, max);
            }
        }
        /// <summary>
        /// Same fit for one profile. The dictionary indexer throws KeyNotFoundException if the
        /// profile has no spline series yet.
        /// </summary>
        public void SetPositionRange(Profile profile)
        {
            // get chart
            ViewXY view = chart.ViewXY;

            double min, max; // min max
            SampleDataSeries sds = this.splineSeries[profile.Id];
            AxisY y; // axis
            
            // get start and end
            double start, end;
            // get axis
            y = view.YAxes[sds.AssignYAxisIndex];

            sds.GetXMinMax(out start, out end);

            if (sds.PointCount == 0)
            {
                min = max = 0;
            }
            else
            {
                sds.GetMinMaxFromXRange(out min, out max, start, end);
            }

            // set axis revert ranges
            y.RangeRevertMinimum = min;
            y.RangeRevertMaximum = max;

            // set axis
            y.SetRange(min, max);
        }

        /// <summary>
        /// sets the speed range to the min/max values in spline
        /// </summary>
        public void SetSpeedRange()
        {
            // get chart
            ViewXY view = chart.ViewXY;

            // Fits each speed axis to its series' min and max across the series' whole X extent,
            // writing both the revert and visible ranges.
            foreach (var sds in this.speedSeries.Values)
            {
                AxisY y; // axis
                
                double start, end;
                double min, max; // min max

                // get axis
                y = view.YAxes[sds.AssignYAxisIndex];

                sds.GetXMinMax(out start, out end);
                sds.GetMinMaxFromXRange(out min, out max, start, end);

                // set axis revert ranges
                y.RangeRevertMinimum = min;
                y.RangeRevertMaximum = max;

                // set axis
                y.SetRange(min, max);
            }
        }

        /// <summary>
        /// Same fit for one profile. The indexer throws KeyNotFoundException if the profile has no
        /// speed series.
        /// </summary>
        public void SetSpeedRange(Profile proffile)
        {
            // get chart
            ViewXY view = chart.ViewXY;

            double min, max; // min max
            SampleDataSeries sds = this.speedSeries[proffile.Id];
            AxisY y; // axis

            // get start and end
            double start, end;
            // get axis
            y = view.YAxes[sds.AssignYAxisIndex];

            sds.GetXMinMax(out start, out end);
            sds.GetMinMaxFromXRange(out min, out max, start, end);

            // set axis revert ranges
            y.RangeRevertMinimum = min;
            y.RangeRevertMaximum = max;

            // set axis
            y.SetRange(min, max);

        }
        /// <summary>
        /// sets the torque range to the min/max values in torque
        /// </summary>
        public void SetTorqueRange()
        {
            // get chart
            ViewXY view = chart.ViewXY;

            // Fits each torque axis to its series' min and max across the series' whole X extent,
            // writing both the revert and visible ranges.
            foreach (var sds in this.torqueSeries.Values)
            {
                AxisY y; // axis
               
                double start, end;
                double min, max; // min max

                // get axis
                y = view.YAxes[sds.AssignYAxisIndex];

                sds.GetXMinMax(out start, out end);

                sds.GetMinMaxFromXRange(out min, out max, start, end);

                // set axis revert ranges
                y.RangeRevertMinimum = min;
                y.RangeRevertMaximum = max;

                // set axis
                y.SetRange(min, max);
            }
        }


        /// <summary>
        /// Same fit for one profile. The indexer throws KeyNotFoundException if the profile has no
        /// torque series.
        /// </summary>
        public void SetTorqueRange(Profile profile)
        {
            // get chart
            ViewXY view = chart.ViewXY;
            SampleDataSeries sds = this.torqueSeries[profile.Id];
            double min, max; // min max
            AxisY y; // axis

            // get start and end
            double start, end;
            // get axis
            y = view.YAxes[sds.AssignYAxisIndex];

            sds.GetXMinMax(out start, out end);

            sds.GetMinMaxFromXRange(out min, out max, start, end);

            // set axis revert ranges
            y.RangeRevertMinimum = min;
            y.RangeRevertMaximum = max;

            // set axis
            y.SetRange(min, max);
        }

        /// <summary>
        /// create and load the base series data for the profile
        /// </summary>
        private void LoadProfileBase(Profile profile)
        {
            // Appends three Y axes in a fixed order: position (spline plus recorded), speed,
            // torque. Four series are created on them. LoadShow relies on this order when it pins
            // the constant lines to axes 0 and 1.
            Updating = true;

            // store profile id
            Guid id = profile.Axis.ProfileID = profile.Id;

            #region spline axis

            // create y axis
            var yAxis = new AxisY(chart.ViewXY)
            {
                AxisColor = profile.Axis.Color
            };
            yAxis.Title.Text = profile.Name;
            yAxis.Title.Color = yAxis.AxisColor;
            // A temporary range; SetRanges replaces it once the series hold data.
            yAxis.SetRange(0, 10);

            // assign segment
            yAxis.SegmentIndex = positionSegmentIndex;

            // add to axes
            chart.ViewXY.YAxes.Add(yAxis);

            // we have 4 profile base objects: spline, recorded, speed, torque
            // create new series for spline data and attach to axis
            splineSeries[id] = CreateSampleDataSeries(yAxis, profile.Axis.Color);
            // LoadProfileSplineData sets this same rate each time it refills the series.
            splineSeries[id].SamplingFrequency = 1000;

            // set line width
            splineSeries[id].LineStyle.Width = 4;

            // set title description
            splineSeries[id].Title.Text = profile.Name;
            splineSeries[id].Title.Visible = false;

            // disable tooltip
            splineSeries[id].CursorTrackEnabled = false;

            #endregion

            #region recorded axis

            // create new series for recorded data and attach to axis - overlaid to slpine
            recordedSeries[id] = CreateSampleDataSeries(yAxis, profile.Axis.Color);
            // The recorded curve shares the position axis with the spline so the two overlay. It
            // is kept out of the legend, and only it has cursor tracking, so cursor readouts come
            // from recorded values.
            recordedSeries[id].Title.Visible = false;
            recordedSeries[id].Title.Text = profile.Name;

            // disable recording series from showing in legend
            recordedSeries[id].ShowInLegendBox = false;

            // set line width
            recordedSeries[id].LineStyle.Width = 4;

            // enable recording tooltip
            recordedSeries[id].CursorTrackEnabled = true;

            #endregion

            #region speed axis

            // create y axis
            yAxis = new AxisY(chart.ViewXY)
            {
                AxisColor = profile.Axis.Color
            };
            // Each profile gets its own speed axis; all of them sit in the speed segment.
            yAxis.Title.Text = profile.Name;
            yAxis.Title.Color = yAxis.AxisColor;
            yAxis.SetRange(0, 10);

            // assign segment
            yAxis.SegmentIndex = speedSegmentIndex;

            // add to axes
            chart.ViewXY.YAxes.Add(yAxis);

            // for each profile/series, there is a separate chart axis
            speedSeries[id] = CreateSampleDataSeries(yAxis, profile.Axis.Color);

            // set title description
            speedSeries[id].Title.Visible = false;
            speedSeries[id].Title.Text = profile.Name;

            #endregion 

            #region torque axis

            // create y axis
            yAxis = new AxisY(chart.ViewXY)
            {
                AxisColor = profile.Axis.Color
            };
            // Each profile gets its own torque axis; all of them sit in the torque segment.
            yAxis.Title.Text = profile.Name;
            yAxis.Title.Color = yAxis.AxisColor;
            yAxis.SetRange(0, 10);

            // assign segment
            yAxis.SegmentIndex = torqueSegmentIndex;

            // add to axes
            chart.ViewXY.YAxes.Add(yAxis);

            // After this line, all four dictionaries hold an entry for id. HasProfile,
            // ClearGraphData and LoadGraphData rely on that.
            torqueSeries[id] = CreateSampleDataSeries(yAxis, profile.Axis.Color);

            // set title description
            torqueSeries[id].Title.Visible = false;
            torqueSeries[id].Title.Text = profile.Name;
            #endregion 

            // Applies the profile color and then the profile's show flags. Both calls set Updating
            // to false on exit, so the flag is already clear before the last line of this method.
            SetColors(profile.Axis);
            UpdateVisibililty(profile);

            // continue events
            Updating = false;
        }

        /// <summary>
        /// Loads the measured and recorded data.
        /// </summary>
        private void LoadProfileData(Profile profile)
        {
            // Fixed-interval data is loaded first, then recorded data. Each step rebuilds the
            // spline only for its own SplineSource value, so at most one of them regenerates it.
            Updating = true;

            LoadAllFisData(profile);
            LoadAllRecordedData(profile);

            // continue events
            Updating = false;
        }

        #region FIS data
        /// <summary>
        /// Loads the frequency interval series data for a profile.
        /// </summary>
        public void LoadFisData(Profile profile)
        {
            // Copies the profile's fixed-interval Y values and frequency into an existing series.
            // A profile without one is left unchanged.
            Updating = true;

            // get id
            Guid id = profile.Id;

            if (this.fixedIntervalSeries.ContainsKey(id))
            {
                this.fixedIntervalSeries[id].SamplesDouble = profile.Fis.YValues.ToArray();
                this.fixedIntervalSeries[id].SamplingFrequency = profile.Fis.Frequency;
            }

            // continue events
            Updating = false;
        }

        /// <summary>
        /// Loads the markers for the fis data for a profile.
        /// </summary>
        public void LoadFisMarkerData(Profile profile)
        {
            Updating = true;

            // get id
            Guid id = profile.Id;

            if (this.fixedIntervalMarkers.ContainsKey(id))
            {
                // Keeps every MarkerInterval-th sample and divides the frequency by the same
                // factor, so the markers span the same X range. Example: 100 samples at frequency
                // 50 with interval 5 give 20 markers at frequency 10, taken from indexes 0, 5, 10
                // and so on. This reads fixedIntervalSeries[id], so LoadFisData must have loaded
                // it first.
                this.fixedIntervalMarkers[id].SamplesDouble =
                    this.fixedIntervalSeries[id].SamplesDouble.Where((x, i) => i % profile.Fis.MarkerInterval == 0).ToArray();
                this.fixedIntervalMarkers[id].SamplingFrequency = this.fixedIntervalSeries[id].SamplingFrequency / profile.Fis.MarkerInterval;
            }

            // continue events
            Updating = false;
        }

        /// <summary>
        /// Loads all the data associated with the fis data.
        /// </summary>
        public void LoadAllFisData(Profile profile)
        {
            Updating = true;

            LoadFisData(profile);
            LoadFisMarkerData(profile);
            // Rebuilds the spline only when it is generated from fixed-interval data, after that
            // data has been loaded above.
            if (Equals(profile.SplineSource, SplineGenerationSource.FixedInterval))
            {
                LoadProfileSplineData(profile);
            }

            // continue events
            Updating = false;
        }
        #endregion

        #region recorded data

        /// <summary>
        /// Copies the recorded Y values and frequency into the profile's recorded series if one
        /// exists.
        /// </summary>
        public void LoadRecordedData(Profile profile)
        {
            Updating = true;

            // store profile id
            Guid id = profile.Id;

            if (this.recordedSeries.ContainsKey(id))
            {
                this.recordedSeries[id].SamplesDouble = profile.RecordedSample.YValues.ToArray();
                this.recordedSeries[id].SamplingFrequency = profile.RecordedSample.Frequency;
            }

            // continue events
            Updating = false;
        }

        public void LoadAllRecordedData(Profile profile)
        {
            Updating = true;

            // store profile id
            Guid id = profile.Id;

            LoadRecordedData(profile);

            // The spline is rebuilt here only when its source is the recorded data.
            if (Equals(profile.SplineSource, SplineGenerationSource.Recorded))
            {
                LoadProfileSplineData(profile);
            }

            // load speed and torque
            if (this.speedSeries.ContainsKey(id))
            {
                // The speed and torque series each take their own frequency from the recorded
                // sample, so they can differ from the recorded curve's rate.
                this.speedSeries[id].SamplesDouble = profile.RecordedSample.Speed.YValues.ToArray();
                this.speedSeries[id].SamplingFrequency = profile.RecordedSample.Speed.Frequency;
            }

            if (this.torqueSeries.ContainsKey(id))
            {
                this.torqueSeries[id].SamplesDouble = profile.RecordedSample.Torque.YValues.ToArray();
                this.torqueSeries[id].SamplingFrequency = profile.RecordedSample.Torque.Frequency;
            }

            // continue events
            Updating = false;
        }

        public void LoadSpeedThreshold(Profile profile)
        {
            Updating = true;
            
            // continue events
            Updating = false;
        }

        public void LoadTorqueThreshold(Profile profile)
        {
            Updating = true;

            // continue events
            Updating = false;
        }

        #endregion
        #region spline data

        /// <summary>
        /// Does nothing for profiles whose spline series does not exist yet, such as before
        /// LoadProfileBase.
        /// </summary>
        public void LoadProfileSplineData(Profile profile)
        {
            if (!splineSeries.ContainsKey(profile.Id))
            {
                return;
            }

            Updating = true;

            Guid id = profile.Id;
            splineSeries[id].SamplesDouble = Utilities.CreateSplineData(profile);
            splineSeries[id].SamplingFrequency = 1000;

            // continue events
            Updating = false;
        }
        #endregion
        #endregion

        #region Updates
        /// <summary>
        /// Each flag is applied only where the matching series exists, so a profile with only some
        /// series loaded is handled.
        /// </summary>
        public void UpdateVisibililty(Profile profile)
        {
            Updating = true;

            // fis
            Guid id = profile.Id;
            if (this.fixedIntervalSeries.ContainsKey(id))
            {
                this.fixedIntervalSeries[id].Visible = profile.Fis.Show;
            }

            // fis markers
            if (this.fixedIntervalMarkers.ContainsKey(id))
            {
                this.fixedIntervalMarkers[id].Visible = profile.Fis.ShowMarkers;
            }

            // profile speed
            if (this.speedSeries.ContainsKey(id))
            {
                this.speedSeries[id].Visible = profile.RecordedSample.ShowSpeed;
            }

            // profile torque
            if (this.torqueSeries.ContainsKey(id))
            {
                this.torqueSeries[id].Visible = profile.RecordedSample.ShowTorque;
            }

            if (this.splineSeries.ContainsKey(id))
            {
                this.splineSeries[id].Visible = profile.ShowSpline;
                // The recorded line follows ShowSpline too, so hiding the spline also hides the
                // overlaid recorded line.
                this.recordedSeries[id].LineVisible = profile.ShowSpline;
            }

            Updating = false;
        }
        #endregion

        #region Clear
        /// <summary>
        /// Only the recorded series is checked; the other three are indexed directly because
        /// LoadProfileBase creates all four together. The series stay in the chart with no samples.
        /// </summary>
        public void ClearGraphData(Profile profile)
        {
            Guid id = profile.Id;

            if (recordedSeries.ContainsKey(id) == false)
            {
                return;
            }

            Updating = true;

            this.recordedSeries[id].Clear();
            this.splineSeries[id].Clear();
            this.torqueSeries[id].Clear();
            this.speedSeries[id].Clear();

            Updating = false;
        }
        #endregion

        #region Query

        /// <summary>
        /// Replaces samples but not frequencies, so the rates from the last LoadAllRecordedData or
        /// LoadProfileSplineData stay in effect. The spline is rebuilt here whatever the
        /// SplineSource.
        /// </summary>
        public void LoadGraphData(Profile profile)
        {
            Guid id = profile.Id;

            if (recordedSeries.ContainsKey(id) == false)
            {
                return;
            }

            Updating = true;

            // recorded data
            this.recordedSeries[id].SamplesDouble = profile.RecordedSample.YValues.ToArray();

            // spline stream -> build spline and load
            LoadProfileSplineData(profile);
            
            // torque and speed data
            this.torqueSeries[id].SamplesDouble = profile.RecordedSample.Torque.YValues.ToArray();
            this.speedSeries[id].SamplesDouble = profile.RecordedSample.Speed.YValues.ToArray();

            // continue events
            Updating = false;
        }

        /// <summary>
        /// Returns null for a profile without a recorded series instead of letting the indexer
        /// throw.
        /// </summary>
        public SampleDataSeries GetRecordedSeries(Guid id)
        {
            if (recordedSeries.ContainsKey(id) == false) return null;
            return recordedSeries[id];
        }

        /// <summary>
        /// Returns null when the profile has no speed series.
        /// </summary>
        public SampleDataSeries GetSpeedSeries(Guid id)
        {
            if (speedSeries.ContainsKey(id) == false) return null;
            return speedSeries[id];
        }

        /// <summary>
        /// Returns null when the profile has no torque series.
        /// </summary>
        public SampleDataSeries GetTroqueSeries(Guid id)
        {
            if (torqueSeries.ContainsKey(id) == false) return null;
            return torqueSeries[id];
        }
        #endregion

        #region Unload
        /// <summary>
        /// Unloads all the data associated with a profile.
        /// </summary>
        public void UnLoad(Profile profile)
        {
            // store profile id
            Guid id = profile.Id;

            // Removes each series the profile has from the chart and from its dictionary, skipping
            // missing ones. It then detaches the motor stream handler and the axis subscription.
            Updating = true;

            // fixed interval
            if (this.fixedIntervalSeries.ContainsKey(id))
            {
                RemoveSampleDataSeries(this.fixedIntervalSeries[id]);
                this.fixedIntervalSeries.Remove(id);
            }

            // fixed interval markers
            if (this.fixedIntervalMarkers.ContainsKey(id))
            {
                RemoveSampleDataSeries(this.fixedIntervalMarkers[id]);
                this.fixedIntervalMarkers.Remove(id);
            }

            // measured sample
            if (this.recordedSeries.ContainsKey(id))
            {
                RemoveSampleDataSeries(recordedSeries[id]);
                recordedSeries.Remove(id);
            }

            // spline
            if (this.splineSeries.ContainsKey(id))
            {
                RemoveSampleDataSeries(splineSeries[id]);
                splineSeries.Remove(id);
            }

            // profile speed
            if (this.speedSeries.ContainsKey(id))
            {
                RemoveSampleDataSeries(speedSeries[id]);
                speedSeries.Remove(id);
            }

            // profile torque
            if (this.torqueSeries.ContainsKey(id))
            {
                RemoveSampleDataSeries(torqueSeries[id]);
                torqueSeries.Remove(id);
            }

            // remove motor subscription
            if (profile.Axis.Motor != null)
            {
                profile.Axis.Motor.receivedStream -= Motor_receivedStream;
            }

            // remove from subscribed axes
            this.UnsubscribeAxis(profile.Axis);

            Updating = false;
        }

        /// <summary>
        /// Unloads all the data.
        /// </summary>
        public void UnLoad()
        {
            // Detaches the axis handlers, shows the speed axis again, then disposes and empties
            // every series dictionary. Motor handlers and the chart's own sample series go last.
            Updating = true;

            // unsubscribe from all axes
            this.UnsubscribeAxes();

            // show speed axis
            ShowSpeedAxis = true;

            if (this.fixedIntervalSeries != null)
            {
                // fixed interval
                foreach (var kvp in this.fixedIntervalSeries)
                {
                    kvp.Value.Dispose();
                }
                this.fixedIntervalSeries.Clear();
            }

            if (this.fixedIntervalMarkers != null)
            {
                // fixed interval markers
                foreach (var kvp in this.fixedIntervalMarkers)
                {
                    kvp.Value.Dispose();
                }
                this.fixedIntervalMarkers.Clear();
            }

            if (this.recordedSeries != null)
            {
                // measured sample
                foreach (var kvp in this.recordedSeries)
                {
                    kvp.Value.Dispose();
                }
                this.recordedSeries.Clear();
            }

            if (this.splineSeries != null)
            {
                // spline
                foreach (var kvp in this.splineSeries)
                {
                    kvp.Value.MouseOverOn += Title_MouseOverOn;
                    kvp.Value.MouseOverOff += Title_MouseOverOff;
                    kvp.Value.Dispose();
                }
                this.splineSeries.Clear();
            }

            if (this.speedSeries != null)
            {
                // profile speed
                foreach (var kvp in this.speedSeries)
                {
                    kvp.Value.Dispose();
                }
                this.speedSeries.Clear();
            }

            if (this.torqueSeries != null)
            {
                // profile torque
                foreach (var kvp in this.torqueSeries)
                {
                    kvp.Value.Dispose();
                }
                this.torqueSeries.Clear();
            }

            // remove motor subscription
            if (this.selectedShow != null && this.selectedShow.Profiles.Count > 0 && this.selectedShow.Profiles[0].Axis.Motor != null)
            {
                this.selectedShow.Profiles[0].Axis.Motor.receivedStream -= Motor_receivedStream;
                this.selectedShow.Profiles[0].Axis.Motor.PropertyChanged -= Motor_PropertyChanged;
            }
            // Cleared so a later LoadShow or subscribeMotor attaches the motor handlers again.
            this.mSubscribed = false;

            // clear generic sds
            foreach (var sds in chart.ViewXY.SampleDataSeries)
            {
                // Every series still held in the chart's SampleDataSeries collection is disposed,
                // and the collection is then emptied.
                sds.Dispose();
            }
            chart.ViewXY.SampleDataSeries.Clear();
            Updating = false;
        }
        #endregion
    }
}

/*
 * Presents one motion profile inside a test view. It draws the profile's recorded points, its
 * spline and its live run traces on the chart axes handed to it, and starts or stops a motor run
 * when the shared test mode moves into or out of Run. Motor stream callbacks are posted through
 * the WPF dispatcher to FeedNewDataToChart, which appends each sample to the position, speed and
 * torque run series. Static fields are shared by every profile: _motionStarted makes the
 * motion-started notice fire once per run, and _completed with _dt returns the test to Manage once
 * every streaming motor has stopped. Initialize must be called before a run to reset that shared
 * state. Each batch of chart edits is wrapped in cm.Updating = true ... false.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using log4net;
using CommonServiceLocator;
using CyreNia.Localization;
using CyreNia.Model;
using CyreNia.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Threading;

namespace CyreNia.ViewModel
{
    public class TestProfileViewModel : MyViewModelBase, IDisposable
    {
        #region Variables

        private static readonly ILog Log = LogManager.GetLogger(typeof(TestProfileViewModel));

        /// <summary>
        /// Flips to 1 the first time MotionStarted is dispatched for the current
        /// test run.  Reset by Initialize() so each run fires it exactly once.
        /// </summary>
        private static int _motionStarted;

        /// <summary>
        /// Serial numbers of motors that have reported spline streaming and not yet reported its
        /// end. The list is shared by all profiles, so the run ends only when it empties. It is
        /// null between runs until a streaming motor adds itself.
        /// </summary>
        private static List<string> _completed = new List<string>();
        /// <summary>
        /// One-second timer shared by all instances. It is started whenever a motor leaves
        /// _completed, and each tick checks whether the list is empty. Initialize attaches the tick
        /// handler; the tick itself or UnLoad detaches it.
        /// </summary>
        private static DispatcherTimer _dt = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 1) };
        /// <summary>
        /// Chart manager. Every group of series or axis changes here sets its Updating to true
        /// first and back to false after.
        /// </summary>
        private readonly TestChartManager cm;
        /// <summary>
        /// Cached in the constructor and passed to Dispatcher.BeginInvoke for every stream sample,
        /// so the stream callback never touches chart series itself.
        /// </summary>
        private ChartUpdateFromThreadHandler chartUpdateHandler;

        private bool isSelected;
        private bool isExpanded;
        private bool runGraph;
        private bool runSpeed;
        private bool runTorque;
        /// <summary>
        /// Visibility toggles for fixed-interval data, recorded points, spline and the three run
        /// traces. They are filled from the settings array or from profile defaults in the
        /// constructor.
        /// </summary>
        private bool showFixed;
        private bool showRecord;
        private bool showSpline;
        /// <summary>
        /// Chart series are created when the matching axis is assigned. They stay null before that
        /// and after UnLoad, which is why every use checks for null.
        /// </summary>
        private PointLineSeries recordDataSeries;
        private SampleDataSeries splineDataSeries;
        private SampleDataBlockSeries runPositionDataSeries;
        private SampleDataBlockSeries runSpeedDataSeries;
        private SampleDataBlockSeries runTorqueDataSeries;
        /// <summary>
        /// Axes are supplied from outside through the Segment* properties; assigning one builds its
        /// series.
        /// </summary>
        private AxisY segmentPosition;
        private AxisY segmentSpeed;
        private AxisY segmentTorque;
        /// <summary>
        /// Last seen test mode. Only a change into Run or out of Run triggers Start or Stop, not a
        /// repeated notification of the same mode.
        /// </summary>
        private TestModes currentMode;
        private TestViewModel tvm;

        public delegate void SegmentVisibleHandler(object sender, EventArgs e);

        public delegate void SelectedHandler(object sender, EventArgs e);

        #endregion

        #region Constructor

        /// <summary>
        /// When settings is passed it must hold at least seven flags in this order: fixed, record,
        /// spline, run position, run speed, run torque, selected. Without it, defaults come from
        /// the profile, only the position run trace is on, and the profile starts unselected.
        /// </summary>
        public TestProfileViewModel(TestViewModel tvm, Profile profile, TestChartManager cm, bool[] settings, IDataService dataService, IDialogService dialogService)
            : base(dataService, dialogService)
        {
            Profile = profile;
            this.cm = cm;
            this.tvm = tvm;
            this.dataService.PropertyChanged += dataService_PropertyChanged;
            // Any colour change on the profile's axis is reapplied to every existing series
            // through UpdateColors.
            Profile.Axis.PropertyChanged += Axis_PropertyChanged;
            chartUpdateHandler = FeedNewDataToChart;
            // Seeded here so the first TestMode notification is compared against the mode in force
            // at construction.
            currentMode = dataService.TestMode;
            if (settings != null)
            {
                showFixed = settings[0];
                showRecord = settings[1];
                showSpline = settings[2];
                runGraph = settings[3];
                runSpeed = settings[4];
                runTorque = settings[5];
                isSelected = settings[6];
            }
            else
            {
                showFixed = (profile.Fis != null && profile.Fis.Show);
                showRecord = (profile.RecordedSample != null && profile.RecordedSample.Show);
                showSpline = profile.ShowSpline;
                runGraph = true;
                runSpeed = false;
                runTorque = false;
                isSelected = false;
            }
        }

        /// <summary>
        /// Sampling rate in Hz given to the run series. It follows the stream interval choice in
        /// tvm. Index 0 rounds the recorded period to whole ms: 30 Hz gives 33 ms, so about 30.3 Hz
        /// comes back. Index 1 has no interval and falls back to the profile's native rate. Any
        /// other index uses 100 ms, which is 10 Hz.
        /// </summary>
        private double frequency
        {
            get
            {
                int interval = 0;
                switch (tvm.StreamIntervalIndex)
                {
                    case 0: // Full rate
                        interval = Convert.ToInt32(Math.Round(1000.0 / Profile.RecordedSample.Frequency));
                        break;

                    case 1: // Native
                        interval = 0; // not used (spline executed from memory)
                        break;

                    default: // 10Hz
                        interval = 100;
                        break;
                }

                // A zero interval comes from index 1, or from index 0 when the recorded frequency
                // is 2000 Hz or more, since 0.5 and less rounds to 0. In that case the native rate
                // is used: for a fixed-interval source with Interval 10 and MarkerInterval 5, that
                // is 1000 / 50 = 20 Hz.
                if (interval == 0)
                {
                    return Object.Equals(Profile.SplineSource, SplineGenerationSource.FixedInterval) ? (1000.0 / (Profile.Fis.Interval * Profile.Fis.MarkerInterval)) : Profile.RecordedSample.Frequency;
                }
                return 1000.0 / interval;
            }
        }

        #endregion Constructor

        #region Private Methods

        private void Axis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the Color property is acted on; every other axis property change is ignored.
            if (e.PropertyName == ObservableObject.GetPropertyName(() => Profile.Axis.Color))
            {
                UpdateColors();
            }
        }

        #endregion Private Methods

        #region Public Properties

        public Profile Profile { get; private set; }

        public string Name
        {
            get { return Profile.Name; }
        }

        public Guid Id
        {
            get { return Profile.Id; }
        }

        /// <summary>
        /// True only when the axis is connected and the profile's chosen spline source holds at
        /// least one sample. This gates the visibility of all three segments and whether a mode
        /// change starts a run.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return Profile != null && Profile.Axis.IsConnected && (
                    (Object.Equals(Profile.SplineSource, SplineGenerationSource.FixedInterval) && Profile.Fis != null && Profile.Fis.Count > 0) ||
                    (Object.Equals(Profile.SplineSource, SplineGenerationSource.Recorded) && Profile.RecordedSample != null && Profile.RecordedSample.Count > 0)
                    );
            }
        }

        public bool ShowFixedEnabled
        {
            get { return Profile.Fis != null && Profile.Fis.Count > 0; }
        }

        public bool ShowRecordEnabled
        {
            get { return Profile.RecordedSample != null && Profile.RecordedSample.Count > 0; }
        }

        /// <summary>
        /// The spline can only be shown when the source it is built from has data; a non-empty
        /// source of the other kind does not count.
        /// </summary>
        public bool ShowSplineEnabled
        {
            get
            {
                return (
                    (ShowFixedEnabled && Profile.SplineSource == SplineGenerationSource.FixedInterval) ||
                    (ShowRecordEnabled && Profile.SplineSource == SplineGenerationSource.Recorded)
                    );
            }
        }

        /// <summary>
        /// Assigning an axis titles it with the profile name, builds the spline, recorded and run
        /// position series on it and applies visibility. Assigning null calls UnLoad, which removes
        /// every series and all three axes of this profile, not only the position one.
        /// </summary>
        public AxisY SegmentPosition
        {
            get { return segmentPosition; }
            set
            {
                if (!Object.Equals(segmentPosition, value))
                {
                    segmentPosition = value;
                    cm.Updating = true;
                    if (segmentPosition != null)
                    {
                        segmentPosition.Title.Text = Name;
                        SetSegmentPositionSamples();
                        SetSegmentPositionVisible();
                    }
                    else
                    {
                        UnLoad();
                    }
                    cm.Updating = false;
                }
            }
        }

        /// <summary>
        /// Unlike SegmentPosition, assigning null here only forgets the axis; the speed run series
        /// is left in place until UnLoad.
        /// </summary>
        public AxisY SegmentSpeed
        {
            get { return segmentSpeed; }
            set
            {
                if (!Object.Equals(segmentSpeed, value))
                {
                    segmentSpeed = value;
                    if (segmentSpeed != null)
                    {
                        cm.Updating = true;
                        segmentSpeed.Title.Text = Name;
                        SetSegmentSpeedSamples();
                        SetSegmentSpeedVisible();
                        cm.Updating = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as SegmentSpeed, for the torque run series.
        /// </summary>
        public AxisY SegmentTorque
        {
            get { return segmentTorque; }
            set
            {
                if (!Object.Equals(segmentTorque, value))
                {
                    segmentTorque = value;
                    if (segmentTorque != null)
                    {
                        cm.Updating = true;
                        segmentTorque.Title.Text = Name;
                        SetSegmentTorqueSamples();
                        SetSegmentTorqueVisible();
                        cm.Updating = false;
                    }
                }
            }
        }

        /// <summary>
        /// No fixed-interval series is drawn by this class. The flag only feeds the position
        /// segment visibility test.
        /// </summary>
        public bool ShowFixed
        {
            get { return showFixed; }
            set
            {
                if (!Object.Equals(showFixed, value))
                {
                    Set(() => ShowFixed, ref showFixed, value);
                    SetSegmentPositionVisible();
                }
            }
        }

        /// <summary>
        /// Hides or shows the recorded points directly, then rechecks whether the whole position
        /// segment should still be shown.
        /// </summary>
        public bool ShowRecord
        {
            get { return showRecord; }
            set
            {
                if (!Object.Equals(showRecord, value))
                {
                    Set(() => ShowRecord, ref showRecord, value);
                    if (recordDataSeries != null)
                    {
                        recordDataSeries.Visible = value;
                    }
                    SetSegmentPositionVisible();
                }
            }
        }

        public bool ShowSpline
        {
            get { return showSpline; }
            set
            {
                if (!Object.Equals(showSpline, value))
                {
                    Set(() => ShowSpline, ref showSpline, value);
                    if (splineDataSeries != null)
                    {
                        splineDataSeries.Visible = value;
                    }
                    SetSegmentPositionVisible();
                }
            }
        }

        /// <summary>
        /// The position run trace can keep the position segment visible on its own, even with every
        /// data toggle off.
        /// </summary>
        public bool RunGraph
        {
            get { return runGraph; }
            set
            {
                if (!Object.Equals(runGraph, value))
                {
                    Set(() => RunGraph, ref runGraph, value);
                    if (runPositionDataSeries != null)
                    {
                        runPositionDataSeries.Visible = value;
                    }
                    SetSegmentPositionVisible();
                }
            }
        }

        /// <summary>
        /// Toggling speed affects only the speed segment, through SegmentSpeedVisible.
        /// </summary>
        public bool RunSpeed
        {
            get { return runSpeed; }
            set
            {
                if (!Object.Equals(runSpeed, value))
                {
                    Set(() => RunSpeed, ref runSpeed, value);
                    if (runSpeedDataSeries != null)
                    {
                        runSpeedDataSeries.Visible = value;
                    }
                    SetSegmentSpeedVisible();
                }
            }
        }

        public bool RunTorque
        {
            get { return runTorque; }
            set
            {
                if (!Object.Equals(runTorque, value))
                {
                    Set(() => RunTorque, ref runTorque, value);
                    if (runTorqueDataSeries != null)
                    {
                        runTorqueDataSeries.Visible = value;
                    }
                    SetSegmentTorqueVisible();
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // The guard keeps listeners from being notified when the value is assigned
                // unchanged.
                if (isSelected != value)
                {
                    Set(() => IsSelected, ref isSelected, value);

                    // A deselected profile is always collapsed; selecting one does not expand it.
                    if (!value)
                    {
                        IsExpanded = false;
                    }
                    SelectedChanged();
                }
            }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                // No equality guard here; Set itself decides whether a change notification is
                // raised.
                Set(() => IsExpanded, ref isExpanded, value);
            }
        }

        #endregion Public Properties

        #region Public Events

        public event SelectedHandler OnSelectedChanged;

        public event SegmentVisibleHandler OnSegmentVisibilityChanged;

        /// <summary>
        /// Exceptions thrown by subscribers are written to the console and swallowed, so a failing
        /// listener cannot break the IsSelected setter.
        /// </summary>
        private void SelectedChanged()
        {
            try
            {
                if (OnSelectedChanged != null)
                {
                    OnSelectedChanged(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Raised after any segment's visibility flips, once segment heights have been
        /// recalculated. Unlike SelectedChanged, exceptions from subscribers are not caught here.
        /// </summary>
        private void SegmentVisibilityChanged()
        {
            if (OnSegmentVisibilityChanged != null)
            {
                OnSegmentVisibilityChanged(this, EventArgs.Empty);
            }
        }

        #endregion Public Events

        #region Public Methods

        /// <summary>
        /// Catch the TestMode change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Acts only for a selected, enabled profile whose position series exists. Entering Run
            // dims the spline to alpha 20, clears and thins the run series, then starts the motor.
            // Returning from Run to Manage stops first, then restores line widths and full opacity
            // 255.
            if (e.PropertyName == ObservableObject.GetPropertyName(() => dataService.TestMode))
            {
                if (isSelected && IsEnabled && runPositionDataSeries != null)
                {
                    if (Object.Equals(dataService.TestMode, TestModes.Run) && !Object.Equals(currentMode, TestModes.Run))
                    {
                        cm.Updating = true;
                        PrepareBackgroundDataSeries(20);
                        PrepareRunDataSeries(runPositionDataSeries, true);
                        PrepareRunDataSeries(runSpeedDataSeries, true);
                        PrepareRunDataSeries(runTorqueDataSeries, true);
                        this.Start();
                        cm.Updating = false;
                    }
                    else if (Object.Equals(dataService.TestMode, TestModes.Manage) && Object.Equals(currentMode, TestModes.Run))
                    {
                        cm.Updating = true;
                        this.Stop();
                        PrepareRunDataSeries(runPositionDataSeries, false);
                        PrepareRunDataSeries(runSpeedDataSeries, false);
                        PrepareRunDataSeries(runTorqueDataSeries, false);
                        PrepareBackgroundDataSeries(255);
                        cm.Updating = false;
                    }
                }
            }
            // Updated on every property notification. If Start rejects a run, it sets TestMode to
            // Manage from inside this handler; because currentMode is not yet Run at that point,
            // any nested notification skips the stop branch.
            currentMode = dataService.TestMode;
        }

        /// <summary>
        /// Dims the graph background to be seen as watermark when running.
        /// </summary>
        private void PrepareBackgroundDataSeries(byte a)
        {
            // Only the spline line is dimmed or restored. The alpha is applied on top of the
            // line's current colour, and nothing happens while the spline is hidden or cannot be
            // shown.
            if (ShowSplineEnabled && ShowSpline)
            {
                if (splineDataSeries != null)
                {
                    splineDataSeries.LineStyle.Color = Utilities.SetTransparency(a, splineDataSeries.LineStyle.Color);
                }
            }
        }

        /// <summary>
        /// Resets data series to new run or rendering.
        /// </summary>
        private void PrepareRunDataSeries(SampleDataSeries s, bool run = true)
        {
            // In run mode the series is emptied and its rate reset to the profile's native rate,
            // and a thin line without anti-aliasing is used during streaming. Otherwise the width
            // 2, anti-aliased style used at creation is restored.
            if (s == null) return;
            if (run)
            {
                s.Clear();
                s.SamplingFrequency = Object.Equals(Profile.SplineSource, SplineGenerationSource.FixedInterval) ? (1000.0 / (Profile.Fis.Interval * Profile.Fis.MarkerInterval)) : Profile.RecordedSample.Frequency;
                s.LineStyle.Width = 1;
                s.LineStyle.AntiAliasing = LineAntialias.None;
            }
            else
            {
                s.LineStyle.Width = 2;
                s.LineStyle.AntiAliasing = LineAntialias.Normal;
            }
        }

        /// <summary>
        /// Resets data series to new run or rendering.
        /// </summary>
        private void PrepareRunDataSeries(SampleDataBlockSeries s, bool run = true)
        {
            // Block series counterpart: clears and sets the native rate for a run, and switches
            // width between 1 while running and 2 otherwise.
            if (s == null) return;
            if (run)
            {
                s.Clear();
                s.SamplingFrequency = Object.Equals(Profile.SplineSource, SplineGenerationSource.FixedInterval) ? (1000.0 / (Profile.Fis.Interval * Profile.Fis.MarkerInterval)) : Profile.RecordedSample.Frequency;
                s.Width = 1;
            }
            else
            {
                s.Width = 2;
            }
        }

        private void Start()
        {
            // A missing or unconnected motor, or an absent or empty spline, aborts the run. The
            // error dialog is shown, the loop restart is cancelled, and the mode goes back to
            // Manage before anything is sent to the motor.
            bool noMotor = (Profile.Axis == null || !Profile.Axis.IsConnected);
            bool noData = (splineDataSeries == null || splineDataSeries.SamplesDouble.Length == 0);
            if (noMotor || noData)
            {
                var msg = String.Format(noMotor ? ErrorStrings.TestRunMotorNotConnected : ErrorStrings.TestRunNoData, Profile.Name);
                this.dialogService.MessageDialog(msg, MessageKind.Error);
                this.tvm.CancelLoopRestart();
                this.dataService.TestMode = TestModes.Manage;
                return;
            }

            cm.Start();
            // These handlers are attached on each start, and Stop removes them again so repeated
            // runs do not stack them.
            Profile.Axis.Motor.receivedStream += Motor_receivedStream;
            Profile.Axis.Motor.PropertyChanged += Motor_PropertyChanged;
            // Puts the motor in a known state first: enabled, analog and joystick control off, and
            // any motion stopped, before a new stream or stored spline is sent.
            Profile.Axis.Motor.CML.EnableMotor();
            Profile.Axis.Motor.CML.SwitchOffAnalogControl();
            Profile.Axis.Motor.CML.SwithOffJoystickControl();
            Profile.Axis.Motor.CML.Stop();
            int interval = 0;
            // Same index mapping as the frequency property. The result is passed to the motor as
            // the stream interval in ms; 0 means the native rate.
            switch (tvm.StreamIntervalIndex)
            {
                case 0: // Full rate
                    interval = Convert.ToInt32(Math.Round(1000.0 / Profile.RecordedSample.Frequency));
                    break;

                case 1: // Native
                    interval = 0; // not used (spline executed from memory)
                    break;

                default: // 10Hz
                    interval = 100;
                    break;
            }

            // prepare position series to be fed with new data during test run
            runPositionDataSeries.FirstSampleTimeStamp = 0;
            // Each run trace restarts at time 0 and spaces its samples by the rate from frequency,
            // so sample n sits at n / frequency seconds.
            runPositionDataSeries.SamplingFrequency = this.frequency;
            runSpeedDataSeries.FirstSampleTimeStamp = 0;
            runSpeedDataSeries.SamplingFrequency = this.frequency;
            runTorqueDataSeries.FirstSampleTimeStamp = 0;
            runTorqueDataSeries.SamplingFrequency = this.frequency;
            // Stream mode sends the streaming period in whole ms. For a recorded source it also
            // sends every position scaled by PositionMultiple and rounded to int: 12.5 with a
            // multiple of 100 becomes 1250.
            if (tvm.RunSettings == TestRunSettings.Stream)
            {
                // *** Use spline sent via data stream. ***
                if (Object.Equals(Profile.SplineSource, SplineGenerationSource.FixedInterval))
                {
                    Profile.Axis.Motor.CML.DataStreamingPeriod = (UInt16)Math.Round(Profile.Fis.Interval * Profile.Fis.MarkerInterval);
                }
                else
                {
                    Profile.Axis.Motor.CML.DataStreamingPeriod = (UInt16)Math.Round(Profile.RecordedSample.Interval);
                    Profile.Axis.Motor.Spline.StreamSpline(Profile.RecordedSample.YValues.Select(x => (int)Math.Round(x * Profile.Axis.AxisProperties.PositionMultiple)).ToArray(), (int)Math.Round(Profile.RecordedSample.Interval), interval);
                }
            }
            else
            {
                // *** Use spline executed from motor memory. ***
                int i = dataService.ShowIndex(tvm.Show);
                // -1 means the current show was not found in the data service, so the run is
                // cancelled and stopped instead of executing a stored spline.
                if (i == -1)
                {
                    tvm.CancelLoopRestart();
                    this.Stop();
                    return;
                }
                // Stored splines are addressed from 1, so the zero-based show index is shifted by
                // one.
                Profile.Axis.Motor.Spline.EEPSplines_Execute((ushort)(i + 1), interval);
            }
        }

        /// <summary>
        /// Reverses Start: the chart manager and motor handlers are released, and motion and data
        /// capture are stopped. Setting TestMode to Manage notifies any listener that the run is
        /// over.
        /// </summary>
        private void Stop()
        {
            cm.Stop();
            Profile.Axis.Motor.PropertyChanged -= Motor_PropertyChanged;
            Profile.Axis.Motor.receivedStream -= Motor_receivedStream;
            Profile.Axis.Motor.CML.Stop();
            Profile.Axis.Motor.CML.StopDataCapture();
            dataService.TestMode = TestModes.Manage;
        }

        /// <summary>
        /// Raised by the motor for each streamed sample. Position and speed are divided by
        /// PositionMultiple, the inverse of the scaling used when streaming; torque is kept raw;
        /// time is converted from ms to seconds. Each value is wrapped in a one-element array, the
        /// shape AddSamples expects.
        /// </summary>
        private void Motor_receivedStream(int time, int position, int speed, int torque, int spIndex)
        {
            // Convert to measurement units and centralized timespan...
            float[] measuredPosition = new float[] { (float)(position / Profile.Axis.AxisProperties.PositionMultiple) };
            float[] measuredSpeed = new float[] { (float)(speed / Profile.Axis.AxisProperties.PositionMultiple) };
            float[] measuredTorque = new float[] { torque };
            double[] measuredTime = new double[] { time / 1000.0 };
            try
            {
                // First stream sample signals that the motor is executing the
                // spline.  Fire MotionStarted exactly once per run.
                if (System.Threading.Interlocked.CompareExchange(ref _motionStarted, 1, 0) == 0)
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(
                        new Action(tvm.RunMotionStarted));
                }

                // Posted asynchronously at Render priority so the chart series are only changed on
                // the UI thread.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(chartUpdateHandler, System.Windows.Threading.DispatcherPriority.Render, measuredPosition, measuredSpeed, measuredTorque, measuredTime, spIndex);
            }
            catch { Stop(); return; }
        }

        /// <summary>
        /// Runs on the UI thread via the dispatcher. Each call appends one sample per trace, and
        /// its X position comes from the series' sampling frequency and start time set in Start.
        /// </summary>
        private void FeedNewDataToChart(float[] position, float[] speed, float[] torque, double[] time, int spIndex)
        {
            cm.Updating = true;
            runPositionDataSeries.AddSamples(position, false);
            runSpeedDataSeries.AddSamples(speed, false);
            runTorqueDataSeries.AddSamples(torque, false);
            cm.Updating = false;
        }

        /// <summary>
        /// Expand y-axis to fit sample series with 10% added safety margin above 100% height and below 0%.
        /// Applied only if exceeds.
        /// </summary>
        /// <param name="s">SampleDataSeries of segment</param>
        /// <param name="y">AxisY of segment</param>
        public void FitSeries(SampleDataSeries s, AxisY y)
        {
            // Requires at least one sample in s, since LINQ Min and Max throw on an empty
            // sequence. The margin is 10% of each value's magnitude: min -5 becomes -5.5, min 5
            // becomes 4.5, max 20 becomes 22. The axis is only ever widened, never narrowed.
            if (y == null || s == null) return;
            double s_min = s.SamplesDouble.Min();
            s_min -= Math.Abs(s_min * 0.1); // Add 10% height below 0%
            double s_max = s.SamplesDouble.Max();
            s_max += Math.Abs(s_max * 0.1); // Add 10% height above 100%
            if (s_min < y.Minimum)
            {
                y.Minimum = s_min;
            }
            if (s_max > y.Maximum)
            {
                y.Maximum = s_max;
            }
        }

        /// <summary>
        /// Determines to show graph
        /// </summary>
        /// <returns></returns>
        public bool SegmentPositionVisible()
        {
            // Visible when the profile is enabled and selected and at least one toggle is on whose
            // data exists. The position run trace counts on its own.
            return IsEnabled && isSelected && (
                (ShowFixedEnabled && showFixed) ||
                (ShowRecordEnabled && showRecord) ||
                (ShowFixedEnabled && Profile.SplineSource == SplineGenerationSource.FixedInterval && showSpline) ||
                (ShowRecordEnabled && Profile.SplineSource == SplineGenerationSource.Recorded && showSpline) ||
                runGraph
                );
        }

        public bool SegmentSpeedVisible()
        {
            return IsEnabled && isSelected && runSpeed;
        }

        public bool SegmentTorqueVisible()
        {
            return IsEnabled && isSelected && runTorque;
        }

        private bool AnySegmentVisible()
        {
            // Looks only at this profile's three axes; segments of other profiles do not count.
            return (segmentPosition != null && segmentPosition.Visible || segmentSpeed != null && segmentSpeed.Visible || segmentTorque != null && segmentTorque.Visible);
        }

        /// <summary>
        /// Updates the visibility of a segment on the graph
        /// </summary>
        private void SetSegmentPositionVisible()
        {
            // Acts only when the computed visibility differs from the current one. It then resizes
            // the segments, notifies listeners and refits the view.
            if (segmentPosition != null && segmentPosition.Visible != SegmentPositionVisible())
            {
                cm.Updating = true;
                segmentPosition.Visible = SegmentPositionVisible();
                SetSegmentIndexes();
                this.SegmentVisibilityChanged();
                segmentPosition.OwnerView.ZoomToFit();
                cm.Updating = false;
            }
        }

        private void SetSegmentSpeedVisible()
        {
            if (segmentSpeed != null && segmentSpeed.Visible != SegmentSpeedVisible())
            {
                cm.Updating = true;
                segmentSpeed.Visible = SegmentSpeedVisible();
                SetSegmentIndexes();
                this.SegmentVisibilityChanged();
                segmentSpeed.OwnerView.ZoomToFit();
                cm.Updating = false;
            }
        }

        private void SetSegmentTorqueVisible()
        {
            if (segmentTorque != null && segmentTorque.Visible != SegmentTorqueVisible())
            {
                cm.Updating = true;
                segmentTorque.Visible = SegmentTorqueVisible();
                SetSegmentIndexes();
                this.SegmentVisibilityChanged();
                segmentTorque.OwnerView.ZoomToFit();
                cm.Updating = false;
            }
        }

        /// <summary>
        /// Updates visibility to be used when dims the watermark background
        /// </summary>
        public void SetSegmentIndexes()
        {
            // All three of this profile's segments get the same height: 1 if any of them is
            // visible, 0 if none is. They therefore collapse or open together.
            if (segmentPosition != null) segmentPosition.OwnerView.AxisLayout.Segments[segmentPosition.SegmentIndex].Height = (AnySegmentVisible() ? 1 : 0);
            if (segmentSpeed != null) segmentSpeed.OwnerView.AxisLayout.Segments[segmentSpeed.SegmentIndex].Height = (AnySegmentVisible() ? 1 : 0);
            if (segmentTorque != null) segmentTorque.OwnerView.AxisLayout.Segments[segmentTorque.SegmentIndex].Height = (AnySegmentVisible() ? 1 : 0);
        }

        private void SetSegmentPositionSamples()
        {
            if (segmentPosition == null) return;
            // The spline series is built only for a recorded source with samples, and is drawn
            // thicker than other lines. Its 1000 Hz rate places the generated values 1 ms apart.
            if ((Profile.RecordedSample != null && Profile.RecordedSample.Count > 0) && Profile.SplineSource == SplineGenerationSource.Recorded)
            {
                splineDataSeries = CreateSampleDataSeries(segmentPosition, Profile.Axis.Color);
                splineDataSeries.LineStyle.Width = 4;
                splineDataSeries.PointsVisible = false;
                splineDataSeries.SamplingFrequency = 1000;
                splineDataSeries.SamplesDouble = Utilities.CreateSplineData(Profile);
                splineDataSeries.Visible = ShowSpline;
            }
            // Recorded samples are drawn as points only. Sample i lies at i / frequency seconds:
            // at 50 Hz, index 3 is at 0.06 s.
            if (Profile.RecordedSample != null && Profile.RecordedSample.Count > 0)
            {
                recordDataSeries = CreatePointLineSeries(segmentPosition, Profile.Axis.Color);
                recordDataSeries.LineVisible = false;
                SeriesPoint[] arr = new SeriesPoint[Profile.RecordedSample.YValues.Count];
                for (int i = 0; i < Profile.RecordedSample.YValues.Count; i++)
                {
                    arr[i].X = i / Profile.RecordedSample.Frequency;
                    arr[i].Y = Profile.RecordedSample.YValues[i];
                    arr[i].PointColor = Profile.Axis.Color;
                }
                recordDataSeries.AddPoints(arr, false);
                recordDataSeries.IndividualPointColoring = PointColoringTarget.Off;
                recordDataSeries.PointsVisible = true;
                recordDataSeries.PointStyle.Color1 = Profile.Axis.Color;
                recordDataSeries.Visible = ShowRecord;
            }
            // The position run series is always created, even without recorded data, so a run has
            // somewhere to draw.
            runPositionDataSeries = CreateSampleDataBlockSeries(segmentPosition, Profile.Axis.Color);
            runPositionDataSeries.Visible = RunGraph;
            segmentPosition.OwnerView.ZoomToFit();
        }

        private void SetSegmentSpeedSamples()
        {
            if (segmentSpeed == null) return;
            runSpeedDataSeries = CreateSampleDataBlockSeries(segmentSpeed, Profile.Axis.Color);
            runSpeedDataSeries.Visible = RunSpeed;
            segmentSpeed.OwnerView.ZoomToFit();
        }

        private void SetSegmentTorqueSamples()
        {
            if (segmentTorque == null) return;
            runTorqueDataSeries = CreateSampleDataBlockSeries(segmentTorque, Profile.Axis.Color);
            runTorqueDataSeries.Visible = RunTorque;
            segmentTorque.OwnerView.ZoomToFit();
        }

        /// <summary>
        /// The series is tied to the owner view's first X axis and to ay, and is added to the
        /// view's collection. UnLoad later removes it from that same collection.
        /// </summary>
        private SampleDataSeries CreateSampleDataSeries(AxisY ay, Color color)
        {
            SampleDataSeries sampledataSeries = new SampleDataSeries(ay.OwnerView, ay.OwnerView.XAxes[0], ay);
            sampledataSeries.AllowUserInteraction = false;
            sampledataSeries.SampleFormat = SampleFormat.DoubleFloat;
            sampledataSeries.FirstSampleTimeStamp = 0;
            // The Limittostack proprty allows the series to move with the y-axis when it's moved
            sampledataSeries.LimitYToStackSegment = true;
            sampledataSeries.LineStyle.Width = 2;
            sampledataSeries.LineStyle.AntiAliasing = LineAntialias.Normal;
            sampledataSeries.LineStyle.Color = color;
            sampledataSeries.IncludeInAutoFit = true;
            sampledataSeries.PointsVisible = false;
            ay.OwnerView.SampleDataSeries.Add(sampledataSeries);
            return sampledataSeries;
        }

        /// <summary>
        /// Same set-up as CreateSampleDataSeries but for block series, clipped to the axis segment.
        /// </summary>
        private SampleDataBlockSeries CreateSampleDataBlockSeries(AxisY ay, Color color)
        {
            SampleDataBlockSeries sampledataSeries = new SampleDataBlockSeries(ay.OwnerView, ay.OwnerView.XAxes[0], ay);
            sampledataSeries.AllowUserInteraction = false;
            sampledataSeries.FirstSampleTimeStamp = 0;
            // The Limittostack proprty allows the series to move with the y-axis when it's moved
            sampledataSeries.LimitYToStackSegment = LimitYToSegment.Clip;
            sampledataSeries.Width = 2;
            sampledataSeries.Color = color;
            sampledataSeries.IncludeInAutoFit = true;
            ay.OwnerView.SampleDataBlockSeries.Add(sampledataSeries);
            return sampledataSeries;
        }

        /// <summary>
        /// Created with the line hidden until a caller changes it; recorded data uses only the
        /// points.
        /// </summary>
        private PointLineSeries CreatePointLineSeries(AxisY ay, Color color)
        {
            PointLineSeries pointlineSeries = new PointLineSeries(ay.OwnerView, ay.OwnerView.XAxes[0], ay);
            pointlineSeries.AllowUserInteraction = false;
            // The Limittostack proprty allows the series to move with the y-axis when it's moved
            pointlineSeries.LimitYToStackSegment = true;
            pointlineSeries.LineStyle.Width = 2;
            pointlineSeries.LineStyle.AntiAliasing = LineAntialias.Normal;
            pointlineSeries.LineStyle.Color = color;
            pointlineSeries.IncludeInAutoFit = true;
            pointlineSeries.PointsVisible = false;
            ay.OwnerView.PointLineSeries.Add(pointlineSeries);
            return pointlineSeries;
        }

        /// <summary>
        /// Copies the axis colour onto every existing series. Missing series are skipped, so this
        /// can be called before or after the segments are assigned.
        /// </summary>
        public void UpdateColors()
        {
            cm.Updating = true;
            if (recordDataSeries != null)
            {
                recordDataSeries.PointStyle.Color1 = Profile.Axis.Color;
            }
            if (splineDataSeries != null)
            {
                splineDataSeries.LineStyle.Color = Profile.Axis.Color;
            }
            if (runPositionDataSeries != null)
            {
                runPositionDataSeries.Color = Profile.Axis.Color;
            }
            if (runSpeedDataSeries != null)
            {
                runSpeedDataSeries.Color = Profile.Axis.Color;
            }
            if (runTorqueDataSeries != null)
            {
                runTorqueDataSeries.Color = Profile.Axis.Color;
            }
            cm.Updating = false;
        }

        /// <summary>
        /// Removes the graph of the profile from the chart.
        /// </summary>
        public void UnLoad()
        {
            // Stopping the timer and clearing _completed affects every profile, since both are
            // static. Series are removed before their axes are disposed.
            cm.Updating = true;
            if (_dt != null)
            {
                _dt.Stop();
                _dt.Tick -= _dt_Tick;
            }
            if (_completed != null)
            {
                _completed.Clear();
                _completed = null;
            }
            UnLoad(ref recordDataSeries);
            UnLoad(ref splineDataSeries);
            UnLoad(ref runPositionDataSeries);
            UnLoad(ref runSpeedDataSeries);
            UnLoad(ref runTorqueDataSeries);
            UnLoad(ref segmentPosition);
            UnLoad(ref segmentSpeed);
            UnLoad(ref segmentTorque);
            cm.Updating = false;
        }

        #endregion Public Methods

        #region Remove Graph from chart

        /// <summary>
        /// The field is passed by ref so it is set to null, and later null checks skip the disposed
        /// axis.
        /// </summary>
        private void UnLoad(ref AxisY s)
        {
            if (s != null)
            {
                s.Dispose();
                s = null;
            }
        }

        /// <summary>
        /// Releases the palette, empties the series, removes it from its owner view, then disposes
        /// it and nulls the field.
        /// </summary>
        private void UnLoad(ref SampleDataSeries s)
        {
            if (s != null)
            {
                if (s.ValueRangePalette != null)
                {
                    s.ValueRangePalette.Dispose();
                }
                s.Clear();
                s.OwnerView.SampleDataSeries.Remove(s);
                s.Dispose();
                s = null;
            }
        }

        private void UnLoad(ref SampleDataBlockSeries s)
        {
            if (s != null)
            {
                s.Clear();
                s.OwnerView.SampleDataBlockSeries.Remove(s);
                s.Dispose();
                s = null;
            }
        }

        private void UnLoad(ref PointLineSeries s)
        {
            if (s != null)
            {
                if (s.ValueRangePalette != null)
                {
                    s.ValueRangePalette.Dispose();
                }
                s.Clear();
                s.OwnerView.PointLineSeries.Remove(s);
                s.Dispose();
                s = null;
            }
        }

        #endregion Remove Graph from chart

        #region Dispose

        /// <summary>
        /// Unloads all chart objects and detaches from the data service, so later mode changes no
        /// longer reach this instance.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnLoad();
                dataService.PropertyChanged -= dataService_PropertyChanged;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion Dispose

        #region Static stuff to support end of test of all active profiles
        /// <summary>
        /// Its signature matches the arguments passed to Dispatcher.BeginInvoke in
        /// Motor_receivedStream.
        /// </summary>
        private delegate void ChartUpdateFromThreadHandler(float[] position, float[] speed, float[] torque, double[] time, int spIndex);

        /// <summary>
        /// Ensures that a fresh test run starts with one MotionStarted fire.
        /// </summary>
        public static void Initialize()
        {
            // Resets the shared state for every profile before a run: the motion flag back to 0,
            // no list of streaming motors, and the timer stopped with its tick handler attached,
            // waiting for the first motor to finish.
            System.Threading.Interlocked.Exchange(ref _motionStarted, 0);
            if (_completed != null) _completed.Clear();
            _completed = null;
            if (_dt != null)
            {
                _dt.Stop();
                _dt.Tick += _dt_Tick;
            }
        }

        private static void _dt_Tick(object sender, EventArgs e)
        {
            // A null list means no motor has started streaming yet, so the tick keeps waiting.
            // Once the list exists and is empty, the timer detaches, stops and switches the test
            // back to Manage.
            if (_completed != null && _completed.Count == 0 && _dt != null)
            {
                _dt.Tick -= _dt_Tick;
                _dt.Stop();
                // Static method, so the data service is fetched through the service locator
                // instead of an instance field.
                ServiceLocator.Current.GetInstance<IDataService>().TestMode = TestModes.Manage;
            }
        }

        private void Motor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the motor re-reads SplineStreaming; notifications from
            // senders of another type are ignored.
            var m = sender as CoolMuscle.Communication.MotorConnection;
            if (m == null) return;
            // Before any motor has streamed, non-streaming notifications are ignored, so the list
            // is not created too early.
            if (_completed == null && !m.SplineStreaming) return;
            if (m.SplineStreaming)
            {
                if (_completed == null) _completed = new List<string>();
                // Each serial is listed at most once, however often a streaming motor reports.
                if (!_completed.Contains(m.MotorSerialNo))
                {
                    _completed.Add(m.MotorSerialNo);
                }
            }
            else
            {
                // For example, motors A and B stream and the list is [A, B]. A stops, the list
                // becomes [B] and the timer starts, but ticks wait. B stops, the list is empty,
                // and the next tick ends the run.
                if (_completed.Contains(m.MotorSerialNo))
                {
                    _completed.Remove(m.MotorSerialNo);
                    _dt.Start();
                }
            }
        }

        #endregion Static stuff to support end of test of all active profiles
    }
}

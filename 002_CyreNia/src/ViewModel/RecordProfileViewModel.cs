/*
 * Records one profile's axis motion from its motor into chart series, then copies those series
 * into the profile's recorded sample. The constructor saves the profile's display flags and hides
 * the Fis overlay, and UnLoad puts them back. It also listens to axis property changes so the
 * range texts stay current. The expected order is: select through IsSelected, then
 * PrepareForRecord, which sets up the motor, creates the graphs and hooks receivedStream. Play and
 * Pause start and halt capture, Stop ends it and unhooks, and SaveRecording copies the series.
 * Each streamed sample goes to the UI dispatcher, and samplesOutputted counts the samples so
 * SaveRecording can trim the series.
 */
using CoolMuscle.Communication;
using log4net;
using CommonServiceLocator;
using CyreNia.Helper;
using CyreNia.Localization;
using CyreNia.Model;
using CyreNia.Services;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace CyreNia.ViewModel
{
    public class RecordProfileViewModel : ObservableObject
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(RecordProfileViewModel));

        private Profile profile;

        private bool isSelected = false;
        /// <summary>
        /// When true, selecting a profile that already holds a recording first asks the user to
        /// confirm. Confirming, or calling RestoreSelection, clears it, so later selections are not
        /// asked again.
        /// </summary>
        private bool selectedCheck = true;
        /// <summary>
        /// Set by Play so the first streamed sample seeds prev_position, which makes that sample's
        /// computed speed zero instead of a jump from a stale position.
        /// </summary>
        private bool firstSample = true;
        /// <summary>
        /// Snapshot of four display flags taken before the constructor changes them; UnLoad
        /// restores entries 0 and 1.
        /// </summary>
        private bool[] show;
        /// <summary>
        /// Count of samples handed to the chart since the last PrepareForRecord or ClearTake. It is
        /// the chart index and the length SaveRecording keeps.
        /// </summary>
        private int samplesOutputted = 0;
        /// <summary>
        /// Signature used with Dispatcher.Invoke to move a sample from the stream callback onto the
        /// UI thread.
        /// </summary>
        private delegate void ChartUpdateFromThreadHandler(double[] samples, double[] speed,  double[] torque, int index);
        private ChartUpdateFromThreadHandler chartUpdateHandler;
        private CreateChartManager cm;
        private bool isRunning = false;
        private string controlType = null;
        private IDataService ds;
        /// <summary>
        /// Position of the previous streamed sample, used to derive speed from the position change.
        /// </summary>
        private int prev_position = 0;

        public RecordProfileViewModel(Profile profile, CreateChartManager cm)
        {
            this.profile = profile;
            isSelected = false;
            selectedCheck = true;
            isRunning = false;

            // Must be read before the next two lines clear the Fis flags, or UnLoad would restore
            // false.
            show = new bool[] { profile.Fis.Show, profile.Fis.ShowMarkers, profile.RecordedSample.Show, profile.ShowSpline };
            profile.Fis.Show = false;
            profile.Fis.ShowMarkers = false;

            this.cm = cm;
            chartUpdateHandler = new ChartUpdateFromThreadHandler(FeedNewDataToChart);
            ds = ServiceLocator.Current.GetInstance<IDataService>();

            profile.Axis.AxisProperties.PropertyChanged += AxisProperties_PropertyChanged;
        }

        public Profile Profile
        {
            get { return profile; }
            set { Set(ref profile, value); }
        }

        /// <summary>
        /// Sampling period. InitMotor rounds it into DataStreamingPeriod, and Motor_receivedStream
        /// divides by it to get speed, so zero would give an infinite speed.
        /// </summary>
        public double Interval
        {
            get;
            set;
        }

        /// <summary>
        /// Changing the control type changes which panels are visible and which range applies, so
        /// every dependent property is re-raised.
        /// </summary>
        public string ControlType
        {
            get { return controlType; }
            set 
            {
                Set(ref controlType, value);
                RaisePropertyChanged("AnalogSpeedVisibility");
                RaisePropertyChanged("AnalogPositionVisibility");
                RaisePropertyChanged("InvertVisibility");
                RaiseRangeChanged();
            }
        }

        private bool IsPositionControl
        {
            get { return object.Equals(ControlType, UIStrings.RecordingControlTypeAnalogPosition) || object.Equals(ControlType, UIStrings.RecordingControlTypeJoystickPosition); }
        }

        private bool IsAnalogPosition
        {
            get { return object.Equals(ControlType, UIStrings.RecordingControlTypeAnalogPosition); }
        }

        /// <summary>
        /// Largest position range allowed for the current mode; the axis properties decide it from
        /// whether analog position control is in use.
        /// </summary>
        public double RangeMax
        {
            get { return profile.Axis.AxisProperties.PositionRangeMax(IsAnalogPosition); }
        }

        public string RangeHelp
        {
            get
            {
                return string.Format(UIStrings.RecordingRangeHelp, RangeMax, profile.Axis.AxisProperties.UnitName);
            }
        }

        /// <summary>
        /// Null for speed modes, so range checking only applies to the two position modes.
        /// </summary>
        public string RangeError
        {
            get
            {
                if (!IsPositionControl)
                {
                    return null;
                }
                return profile.Axis.AxisProperties.PositionRangeError(IsAnalogPosition);
            }
        }

        /// <summary>
        /// Shown only for analog position, even though RangeError is also computed for joystick
        /// position.
        /// </summary>
        public Visibility RangeErrorVisibility
        {
            get { return IsAnalogPosition && RangeError != null ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility InvertVisibility
        {
            get { return IsPositionControl || object.Equals(ControlType, UIStrings.RecordingControlTypeJoystickSpeed) ? Visibility.Visible : Visibility.Collapsed; }
        }

        private void RaiseRangeChanged()
        {
            RaisePropertyChanged("RangeMax");
            RaisePropertyChanged("RangeHelp");
            RaisePropertyChanged("RangeError");
            RaisePropertyChanged("RangeErrorVisibility");
        }

        /// <summary>
        /// Only these four axis properties feed the range texts, so other changes are ignored.
        /// </summary>
        private void AxisProperties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "AnalogPositionControl":
                case "ControllerPositionRange":
                case "PositionMultiple":
                case "UnitName":
                    RaiseRangeChanged();
                    break;
            }
        }

        public Visibility AnalogSpeedVisibility
        {
            get { return object.Equals(ControlType, UIStrings.RecordingControlTypeAnalogSpeed) || object.Equals(ControlType, UIStrings.RecordingControlTypeJoystickSpeed) ? Visibility.Visible : Visibility.Collapsed; }
        }
        public Visibility AnalogPositionVisibility
        {
            get { return object.Equals(ControlType, UIStrings.RecordingControlTypeAnalogPosition) || object.Equals(ControlType, UIStrings.RecordingControlTypeJoystickPosition) ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Selects the profile without the overwrite confirmation, for restoring a selection that
        /// was already agreed to.
        /// </summary>
        public void RestoreSelection()
        {
            selectedCheck = false;
            this.IsSelected = true;
        }

        public bool IsSelected {
            get 
            {
                return isSelected; 
            }
            // Side effects run before Set stores the value, so a declined dialog returns with
            // isSelected unchanged.
            set 
            {
                if (selectedCheck && profile.RecordedSample.Count > 0 && value)
                {
                    bool userConfirmation = ServiceLocator.Current.GetInstance<IDialogService>()
                        .ConfirmDialog(string.Format(UIStrings.RecordConfirmAxisHasRecording, Name),
                        UIStrings.RecordThisAxis, UIStrings.OptionsCancel, MessageKind.Warning);

                    if (!userConfirmation)
                    {
                        // Raising the notification later makes a bound check box read the
                        // unchanged value and revert. Raising it synchronously inside the setter
                        // may not refresh the control.
                        Application.Current.Dispatcher.BeginInvoke(() =>
                        {
                            RaisePropertyChanged("IsSelected");
                        });
                        return;
                    }
                    selectedCheck = false;
                }

                // Selecting clears the graph for a fresh take. Deselecting stops capture, detaches
                // the sample handler and reloads the stored recording into the chart.
                if (value == true)
                {
                    cm.CreateChart.ClearGraphData(profile);
                    cm.CreateChart.ShowRecordedSeriesLine(profile);
                }
                else
                {
                    profile.Axis.Motor.CML.StopDataCapture();
                    profile.Axis.Motor.receivedStream -= Motor_receivedStream;
                    cm.CreateChart.LoadGraphData(profile);
                }

                Set(ref isSelected, value);
            }
        }

        /// <summary>
        /// Disabled while the axis is disconnected or a take is running; Play, Pause and Stop raise
        /// this after changing isRunning.
        /// </summary>
        public bool IsEnabled
        {
            get { return profile.Axis.IsConnected && !isRunning; }
        }

        public string Name
        {
            get { return profile.Name; }
        }

        public string RangeErrorLine
        {
            get { return string.Format(ErrorStrings.RecordRangeTooLargeLine, profile.Axis.Name, profile.Axis.AxisProperties.ControllerPositionRange,
                profile.Axis.AxisProperties.UnitName, RangeMax, ControlType); }
        }

        /// <summary>
        /// Sets up the motor for the chosen control type. It returns without touching the motor if
        /// the profile is unselected, the motor is missing or disconnected, or no control type has
        /// been chosen.
        /// </summary>
        private void InitMotor()
        {
            if (!isSelected)
            {
                return;
            }
            if (profile.Axis.Motor == null || !profile.Axis.IsConnected)
            {
                Log.Debug(string.Format("RecordProfileViewModel: InitMotor: Axis in invalid state - {0}", profile.Axis));
                return;
            }

            if (object.Equals(ControlType, UIStrings.RecordingControlTypeDefault))
            {
                Log.Debug(string.Format("RecordProfileViewModel: InitMotor: Control Type not selected"));
                return;
            }

            //Setting defaults
            profile.Axis.Motor.CML.DataStreamingPeriod = (ushort)Math.Round(Interval);
            // Both values are cast to ushort, so the period must fit 0 to 65535 after rounding.
            profile.Axis.Motor.CML.K39Filter = (ushort)profile.Axis.AxisProperties.K39Filter;

            if (object.Equals(ControlType, UIStrings.RecordingControlTypeAnalogPosition)) 
            {
                // The target is given in the axis unit and scaled by PositionMultiple into motor
                // units.
                profile.Axis.Motor.CML.SetAnalogPositionControl(profile.Axis.AxisProperties.AnalogPositionControl * profile.Axis.AxisProperties.PositionMultiple);
                profile.Axis.Motor.CML.EnableMotor();
            }
            else if (object.Equals(ControlType, UIStrings.RecordingControlTypeAnalogSpeed))
            {
                profile.Axis.Motor.CML.SetAnalogSpeedControl(profile.Axis.AxisProperties.AnalogSpeedControl);
                profile.Axis.Motor.CML.EnableMotor();
            }
            else if (object.Equals(ControlType, UIStrings.RecordingControlTypeJoystickPosition))
            {
                try
                {
                    profile.Axis.Motor.CML.SetJoystickAxis(ds.Joystick, (int)profile.Axis.AxisProperties.JoystickAxis);
                    profile.Axis.Motor.CML.SetJoystickPositionControl(profile.Axis.AxisProperties.AnalogPositionControl * profile.Axis.AxisProperties.PositionMultiple);
                }
                catch (Exception e)
                {
                    Log.Fatal(e);
                    throw;
                }
            }
            else if (object.Equals(ControlType, UIStrings.RecordingControlTypeJoystickSpeed))
            {
                try
                {
                    profile.Axis.Motor.CML.SetJoystickAxis(ds.Joystick, (int)profile.Axis.AxisProperties.JoystickAxis);
                    // For example, PositionMultiple 2 and AnalogSpeedControl 50 give 100, or -100
                    // when ControllerInvert is set.
                    double speed = profile.Axis.AxisProperties.PositionMultiple * profile.Axis.AxisProperties.AnalogSpeedControl;
                    if (profile.Axis.AxisProperties.ControllerInvert)
                    {
                        speed = -speed;
                    }
                    profile.Axis.Motor.CML.SetJoystickSpeedControl(speed);
                }
                catch (Exception e)
                {
                    Log.Fatal(e);
                    throw;
                }
            }
            else
            {
                // Any other control type turns off both analog and joystick control and disables
                // the motor.
                profile.Axis.Motor.CML.SwitchOffAnalogControl();
                profile.Axis.Motor.CML.SwithOffJoystickControl();
                profile.Axis.Motor.CML.DisableMotor();
            }
        }

        /// <summary>
        /// Runs for each streamed sample once PrepareForRecord has hooked it; time and id are not
        /// used.
        /// </summary>
        private void Motor_receivedStream(int time, int position, int speed, int torque, int id)
        {
            if (firstSample)
            {
                prev_position = position;
                firstSample = false;
            }

            // Speed is the position change times 1000 divided by Interval. With Interval 10 and
            // positions 100 then 105, it is 5 × 1000 / 10 = 500.
            double xspeed = (double)(position - prev_position) * 1000 / Interval;

            // Position and speed are divided by PositionMultiple to turn motor units into axis
            // units. With PositionMultiple 5, a speed of 500 becomes 100.
            double[] samples = new double[1] { position / profile.Axis.AxisProperties.PositionMultiple };
            double[] xSpeed = new double[1] { xspeed / profile.Axis.AxisProperties.PositionMultiple };
            double[] xTorque = new double[1] { torque };
            prev_position = position;
            samplesOutputted++;

            try
            {
                // Invoke waits for the chart update, so samples reach the chart in arrival order.
                // On failure the user is told, the take is stopped and the exception is rethrown
                // to the stream caller.
                Application.Current.Dispatcher.Invoke(chartUpdateHandler, DispatcherPriority.Input, samples, xSpeed, xTorque, samplesOutputted);
            }
            catch (Exception e)
            {
                Log.Fatal(e);
                ServiceLocator.Current.GetInstance<IDialogService>().MessageDialog(ErrorStrings.RecordingError, MessageKind.Error);
                Stop();
                throw;
            }
        }

        /// <summary>
        /// Runs on the UI thread through chartUpdateHandler and appends one sample to each of the
        /// profile's three recording series at index.
        /// </summary>
        public void FeedNewDataToChart(double[] position, double[] speed, double[] torque, int index)
        {
            cm.CreateChart.AddSample(profile, position, speed, torque, index);
        }

        /// <summary>
        /// Does nothing unless the profile is selected and idle. Resetting firstSample makes the
        /// first sample after a resume show zero speed.
        /// </summary>
        public void Play()
        {
            if (!isSelected || isRunning)
            {
                return;
            }

            isRunning = true;
            firstSample = true;
            RaisePropertyChanged("IsEnabled");
            // Title events stay detached while recording and are reattached by Pause and Stop.
            cm.CreateChart.DetachRecordedTitleEvents(profile.Id);

            profile.Axis.Motor.CML.StartDataCapture();
        }

        /// <summary>
        /// Unlike Stop, this keeps the stream handler attached, so a later Play adds to the same
        /// take.
        /// </summary>
        public void Pause()
        {
            if (!isSelected || !isRunning)
            {
                return;
            }

            isRunning = false;
            RaisePropertyChanged("IsEnabled");
            profile.Axis.Motor.CML.StopDataCapture();
            cm.CreateChart.AttachRecordedTitleEvents(this.Profile.Id);
        }

        /// <summary>
        /// Ends the take and detaches the stream handler. Another take needs PrepareForRecord to
        /// hook it again.
        /// </summary>
        public void Stop()
        {
            if (!isSelected || !isRunning)
            {
                return;
            }

            isRunning = false;
            RaisePropertyChanged("IsEnabled");

            cm.CreateChart.AttachRecordedTitleEvents(this.Profile.Id);
            profile.Axis.Motor.CML.StopDataCapture();
            profile.Axis.Motor.receivedStream -= Motor_receivedStream;
        }

        /// <summary>
        /// Graphs are created and the handler is hooked even when InitMotor returns early. The
        /// sample count restarts at zero for the new take.
        /// </summary>
        public void PrepareForRecord()
        {
            if (!IsSelected)
            {
                return;
            }

            InitMotor();

            cm.CreateChart.CreateRecordingGraphs(profile, Interval);
            cm.CreateChart.DetachRecordedTitleEvents(profile.Id);
            samplesOutputted = 0;

            profile.Axis.Motor.receivedStream += new MotorConnection.StreamReceived(Motor_receivedStream);

        }

        /// <summary>
        /// Leaves the profile's recording unchanged if any of the three series is missing.
        /// </summary>
        public void SaveRecording()
        {
            ElvaRo.WPF.Charting.SeriesXY.SampleDataSeries recSeries = cm.CreateChart.GetRecordedSeries(profile.Id);
            if (recSeries == null)
            {
                return;
            }
            ElvaRo.WPF.Charting.SeriesXY.SampleDataSeries speedSeries = cm.CreateChart.GetSpeedSeries(profile.Id);
            if (speedSeries == null)
            {
                return;
            }
            ElvaRo.WPF.Charting.SeriesXY.SampleDataSeries torqueSeries = cm.CreateChart.GetTroqueSeries(profile.Id);
            if (torqueSeries == null)
            {
                return;
            }

            profile.RecordedSample.BeginUpdate();
            // Converts sampling frequency to a period; 100 samples per second gives 1000 / 100 =
            // 10.
            profile.RecordedSample.Interval = 1000 / recSeries.SamplingFrequency;
            profile.RecordedSample.Speed.Interval = profile.RecordedSample.Interval;
            profile.RecordedSample.Torque.Interval = profile.RecordedSample.Interval;

            // Clearing before the check means a take with no samples leaves an empty recording.
            profile.RecordedSample.Clear();

            if (samplesOutputted > 0)
            {
                // Keeps only the samples actually streamed. Math.Min stops Take from asking past
                // the series length when the buffer is shorter than the count.
                profile.RecordedSample.YValues = recSeries.SamplesDouble.Take<double>(Math.Min(samplesOutputted, recSeries.SamplesDouble.Length)).ToList<double>();
                profile.RecordedSample.Speed.YValues = speedSeries.SamplesDouble.Take<double>(Math.Min(samplesOutputted, speedSeries.SamplesDouble.Length)).ToList<double>();
                profile.RecordedSample.Torque.YValues = torqueSeries.SamplesDouble.Take<double>(Math.Min(samplesOutputted, torqueSeries.SamplesDouble.Length)).ToList<double>();
            }

            // Closes the BeginUpdate bracket so the profile sees the interval and values as one
            // change.
            profile.RecordedSample.EndUpdate();
        }

        /// <summary>
        /// Tears down in order: stop the take, clear chart state, switch off motor control, restore
        /// the display flags, then drop the axis subscription so this object no longer receives its
        /// events.
        /// </summary>
        public void UnLoad()
        {
            if (profile != null)
            {
                Stop();
                cm.CreateChart.DetachRecordedTitleEvents(profile.Id);
                cm.CreateChart.ClearRecordingGraphs(profile.Id);
                cm.CreateChart.UnLoad(profile);

                if (profile.Axis.Motor != null)
                {
                    profile.Axis.Motor.CML.SwitchOffAnalogControl();
                    profile.Axis.Motor.CML.SwithOffJoystickControl();
                    profile.Axis.Motor.receivedStream -= Motor_receivedStream;
                }

                profile.Fis.Show = show[0];
                profile.Fis.ShowMarkers = show[1];

                profile.Axis.AxisProperties.PropertyChanged -= AxisProperties_PropertyChanged;
            }
        }

        /// <summary>
        /// Throws away the current take by recreating the graphs; the motor setup and stream
        /// handler stay as they are.
        /// </summary>
        public void ClearTake()
        {
            cm.CreateChart.CreateRecordingGraphs(profile, Interval);
            samplesOutputted = 0;
        }

        /// <summary>
        /// Undoes PrepareForRecord without a take. A failure to stop capture is only logged, so
        /// cancelling still completes.
        /// </summary>
        public void CancelPrepare()
        {
            if (!isSelected)
            {
                return;
            }

            profile.Axis.Motor.receivedStream -= Motor_receivedStream;
            try
            {
                profile.Axis.Motor.CML.StopDataCapture();
            }
            catch (Exception e)
            {
                Log.Warn("RecordProfileViewModel: CancelPrepare: StopDataCapture failed", e);
            }
        }
    }
}

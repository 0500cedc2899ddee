using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using ElvaRo.WPF.Charting;
using log4net;
using CyreNia.Localization;
using CyreNia.Model;
using CyreNia.Properties;
using CyreNia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.DataGrid;

namespace CyreNia.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class RecordEditViewModel : MyViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(RecordEditViewModel));

        private Model.Profile profile;
        private CreateChartManager createChartManager;
        private RelayCommand recordedPointDeleteCommand;
        private RelayCommand recordedPointInsertCommand;
        private RelayCommand recordedPointCopyCommand;
        private RelayCommand recordedPointPasteCommand;
        private MenuItem deleteMenuItem;
        private MenuItem insertMenuItem;
        private Sample unfilteredRecordedSample;

        /// <summary>
        /// True when the session edits the speed curve built from the recorded sample rather than
        /// the positions.
        /// </summary>
        private bool isSpeed;
        private double addSubtractValue;
        /// <summary>
        /// Shift already pushed into the points; AddSubtractValue applies only the difference from
        /// this. Non-zero means a shift is pending.
        /// </summary>
        private double appliedShift;
        /// <summary>
        /// -1 means no interval change is pending; otherwise it holds the interval to restore on
        /// cancel.
        /// </summary>
        private int originalInterval = -1;

        /// <summary>
        /// Initializes a new instance of the RecordEditViewModel class.
        /// </summary>
        public RecordEditViewModel(Model.Profile profile, IDataService dataService, IDialogService dialogService,
          CreateChartManager createChartManager, bool isSpeed) : base(dataService, dialogService)
        {
            this.profile = profile;
            this.createChartManager = createChartManager;
            this.isSpeed = isSpeed;
            // Save stays disabled until every pending adjustment has been applied or cancelled.
            SaveCommand = new RelayCommand(Save, () => Settled);
            CancelCommand = new RelayCommand(Cancel);
            KeyDownCommand = new RelayCommand<KeyEventArgs>(KeyDown);
            SelectionChangedCommand = new RelayCommand<DataGridSelectionChangedEventArgs>(SelectionChanged);
            GainApplyCommand = new RelayCommand(GainApply);
            GainCancelCommand = new RelayCommand(GainCancel);
            // AddCommand keeps the shift; it is blocked while a time adjust or gain is pending so
            // two deferred edits are never combined.
            AddCommand = new RelayCommand(Add, () => TimeAdjust == 0 && FilterGain == 0);
            SubtractCommand = new RelayCommand(Subtract, () => TimeAdjust == 0 && FilterGain == 0);
            ShiftCancelCommand = new RelayCommand(ShiftCancel);
            TimeAdjustApplyCommand = new RelayCommand(TimeAdjustApply);
            TimeAdjustCancelCommand = new RelayCommand(TimeAdjustCancel);
            PointScaleApplyCommand = new RelayCommand(PointScaleApply);
            PointScaleCancelCommand = new RelayCommand(PointScaleCancel);
            PointIntervalApplyCommand = new RelayCommand(PointIntervalApply);
            PointIntervalCancelCommand = new RelayCommand(PointIntervalCancel);
        }

        #region Commands

        /// <summary>
        /// Command used by SaveButton
        /// </summary>
        public RelayCommand SaveCommand { get; private set; }

        /// <summary>
        /// Command used by CancelButton
        /// </summary>
        public RelayCommand CancelCommand { get; private set; }

        /// <summary>
        /// Command used by GainApplyButton
        /// </summary>
        public RelayCommand GainApplyCommand { get; private set; }

        /// <summary>
        /// Command used by GainCancelButton
        /// </summary>
        public RelayCommand GainCancelCommand { get; private set; }

        /// <summary>
        /// Command used by Keydown event of the DataGrid
        /// </summary>
        public RelayCommand<KeyEventArgs> KeyDownCommand { get; private set; }

        /// <summary>
        /// Command used by SelectionChanged event of the DataGrid
        /// </summary>
        public RelayCommand<DataGridSelectionChangedEventArgs> SelectionChangedCommand { get; private set; }

        /// <summary>
        /// Command used by AddButton under Add-Subtract
        /// </summary>
        public RelayCommand AddCommand { get; private set; }

        /// <summary>
        /// Command used by SubtractButton under Add-Subtract
        /// </summary>
        public RelayCommand SubtractCommand { get; private set; }

        /// <summary>
        /// Command used by CancelButton under Add-Subtract
        /// </summary>
        public RelayCommand ShiftCancelCommand { get; private set; }

        /// <summary>
        /// Command used by TimeAdjustApplyButton
        /// </summary>
        public RelayCommand TimeAdjustApplyCommand { get; private set; }

        /// <summary>
        /// Command used by TimeAdjustCancelButton
        /// </summary>
        public RelayCommand TimeAdjustCancelCommand { get; private set; }

        /// <summary>
        /// Command used by PointScaleApplyButton
        /// </summary>
        public RelayCommand PointScaleApplyCommand { get; private set; }

        /// <summary>
        /// Command used by PointScaleCancelButton
        /// </summary>
        public RelayCommand PointScaleCancelCommand { get; private set; }

        /// <summary>
        /// Command used by PointIntervalApplyButton
        /// </summary>
        public RelayCommand PointIntervalApplyCommand { get; private set; }

        /// <summary>
        /// Command used by PointIntervalCancelButton
        /// </summary>
        public RelayCommand PointIntervalCancelCommand { get; private set; }

        #endregion

        #region Calculated Properties

        /// <summary>
        /// Returns whether or not the User is allowed to Save and Exit the Page.
        /// Returns False if Gain != 0, TimeAdjust != 0, or PositionScale != 100, or an Interval change is pending, or Shift is not saved.
        /// </summary>
        public bool Settled
        {
            get
            {
                // Each adjustment is deferred, so saving is allowed only when none is pending:
                // time adjust 0, gain 0, scale at the neutral 100, no interval change and no
                // unconfirmed shift.
                return (TimeAdjust == 0 && FilterGain == 0 && PositionScale == 100 && !PointIntervalPending && !ShiftPending);
            }
        }

        /// <summary>
        /// Whether or not the Grid is in 'read only' status.
        /// </summary>
        public bool GridReadOnly
        {
            get { return (!Settled); }
        }

        /// <summary>
        /// Whether the Time Adjust Controls are enabled or disabled.
        /// </summary>
        public bool TimeAdjustEnabled
        {
            get
            {
                // Each *Enabled property allows its own control but requires every other
                // adjustment to be neutral, so only one kind of edit can be pending at a time.
                return (FilterGain == 0 &&
                  PositionScale == 100 &&
                  !PointIntervalPending &&
                  !ShiftPending);
            }
        }

        /// <summary>
        /// Whether the Filter Gain Controls are enabled or disabled.
        /// </summary>
        public bool FilterGainEnabled
        {
            get
            {
                return (TimeAdjust == 0 &&
                  PositionScale == 100 &&
                  !PointIntervalPending &&
                  !ShiftPending);
            }
        }

        /// <summary>
        /// Whether the Shift Controls are enabled or disabled.
        /// </summary>
        public bool AddSubtractEnabled
        {
            get
            {
                return (TimeAdjust == 0 &&
                  FilterGain == 0 &&
                  PositionScale == 100 &&
                  !PointIntervalPending);
            }
        }

        /// <summary>
        /// Whether the Position Scale Controls are enabled or disabled.
        /// </summary>
        public bool ScalePointsEnabled
        {
            get
            {
                return (TimeAdjust == 0 &&
                  FilterGain == 0 &&
                  !PointIntervalPending &&
                  !ShiftPending);
            }
        }

        /// <summary>
        /// Whether the Point Interval Controls are enabled or disabled.
        /// </summary>
        public bool PointIntervalEnabled
        {
            get
            {
                return (TimeAdjust == 0 &&
                  FilterGain == 0 &&
                  PositionScale == 100 &&
                  !ShiftPending);
            }
        }

        /// <summary>
        /// Whether the Point Scaling Apply and Cancel buttons are enabled.
        /// </summary>
        public bool PointScaleButtonEnabled
        {
            get { return (PositionScale != 100); }
        }

        /// <summary>
        /// Whether the Point Interval Apply and Cancel buttons are enabled.
        /// </summary>
        public bool PointIntervalButtonEnabled
        {
            get { return (PointIntervalPending); }
        }

        /// <summary>
        /// Whether the Interval is in the process of being adjusted.
        /// </summary>
        public bool PointIntervalPending
        {
            // originalInterval is set only on the first change away from the stored value, so this
            // is the single source of the pending state.
            get { return (originalInterval >= 0); }
        }

        #endregion

        #region Model Property Revisions

        /// <summary>
        /// Time interval in milliseconds between what used to be "PositionArray" coordinates.
        /// All of the changes are deferred until the OK/Cancel buttons are pressed. This approach
        ///  avoids a lot of problems. Interval hadn't been implemented as editable, so it has an
        /// extra layer for that. 
        /// </summary>
        public int Interval
        {
            get { return (dataService.RecordedPoints.Interval); }
            set
            {
                // Setting the same value must not record a pending change.
                if (value == dataService.RecordedPoints.Interval) { return; }
                // Remember the interval only on the first change, so repeated edits still cancel
                // back to the value before editing began.
                if (originalInterval < 0) { originalInterval = dataService.RecordedPoints.Interval; }
                dataService.RecordedPoints.Interval = value;
                // Returning to the original value by hand clears the pending state without Apply.
                if (value == originalInterval) { originalInterval = -1; }
                RaisePropertyChanged("Interval");
                RaiseEnabled();
            }
        }

        /// <summary>
        /// Sets the interval as the baseline rather than as an edit, so nothing becomes pending.
        /// </summary>
        private void InitialiseInterval(int interval)
        {
            dataService.RecordedPoints.Interval = interval;
            originalInterval = -1;
            RaisePropertyChanged("Interval");
            RaiseEnabled();
        }

        /// <summary>
        /// Number of milliseconds by which each Position points needs to be adjusted in time. 
        /// All changes are deferred until the OK/Cancel buttons are pressed.
        /// User input is constrained to positive or negative multiples of Interval.
        /// </summary>
        public int TimeAdjust
        {
            get { return (dataService.RecordedPoints.TimeAdjust); }
            set
            {
                if (value != dataService.RecordedPoints.TimeAdjust)
                {
                    // makes sure it's the next increment above the Interval - and offset.
                    if (value >= 0)
                    {
                        // Rounds away from zero to a multiple of Interval with integer division.
                        // With Interval 10: 23 becomes 30 and 20 stays 20. Interval 0 would divide
                        // by zero.
                        value = ((value + Interval - 1) / Interval) * Interval;
                    }
                    else
                    {
                        // Mirror for negatives, since C# integer division truncates toward zero.
                        // With Interval 10: -23 gives (-32/10)*10 = -30.
                        value = ((value - Interval + 1) / Interval) * Interval;
                    }
                    dataService.RecordedPoints.TimeAdjust = value;
                }
                // Raised even when unchanged so a bound control showing an unrounded value is
                // reset to the rounded one.
                RaisePropertyChanged("TimeAdjust");
                RaiseEnabled();
            }
        }

        /// <summary>
        /// Scale for the Y axis, where 100 leaves the points unchanged.
        /// The forced rounding is to compensate for armchair spinner behavior.
        /// </summary>
        public double PositionScale
        {
            get { return (dataService.RecordedPoints.PositionScale); }
            set
            {
                // Two decimals, so 99.999 becomes 100 and counts as neutral in the enable checks.
                value = Math.Round(value, 2);
                if (!Utilities.AboutEqual(value, dataService.RecordedPoints.PositionScale))
                {
                    dataService.RecordedPoints.PositionScale = value;
                }
                RaisePropertyChanged("PositionScale");
                RaiseEnabled();
            }
        }

        /// <summary>
        /// Gain for the Highpass filter to be applied for PointY values.
        /// All changes are deferred until the OK/Cancel buttons are pressed.
        /// </summary>
        public double FilterGain
        {
            get { return (dataService.RecordedPoints.FilterGain); }
            set
            {
                // Three decimals, so tiny spinner residue rounds to exactly 0 and does not leave
                // the gain pending.
                value = Math.Round(value, 3);
                if (!Utilities.AboutEqual(value, dataService.RecordedPoints.FilterGain))
                {
                    dataService.RecordedPoints.FilterGain = value;
                }
                RaisePropertyChanged("FilterGain");
                RaiseEnabled();
            }
        }

        /// <summary>
        /// Triggers a reevaluation of Enabled fields on the GUI.
        /// </summary>
        private void RaiseEnabled()
        {
            RaisePropertyChanged("TimeAdjustEnabled");
            RaisePropertyChanged("FilterGainEnabled");
            RaisePropertyChanged("AddSubtractEnabled");
            RaisePropertyChanged("ScalePointsEnabled");
            RaisePropertyChanged("PointIntervalEnabled");
            RaisePropertyChanged("PointScaleButtonEnabled");
            RaisePropertyChanged("PointIntervalButtonEnabled");
            // Every enable flag depends on several properties, so all are re-raised together after
            // any change.
            RaisePropertyChanged("PointIntervalPending");
            RaisePropertyChanged("ShiftPending");
            RaisePropertyChanged("GridReadOnly");
            RaisePropertyChanged("Settled");
        }

        /// <summary>
        /// Whether the Value of AddSubtract changes is applied or not.
        /// Enables or disables the Add and Subtract buttons.
        /// </summary>
        public bool ShiftPending
        {
            // Compared with a tolerance so floating residue from repeated deltas does not leave a
            // shift pending.
            get { return (!Utilities.AboutEqual(appliedShift, 0)); }
        }

        /// <summary>
        /// Immediately applied
        /// </summary>
        public double AddSubtractValue
        {
            get { return (addSubtractValue); }
            set
            {
                if (Utilities.AboutEqual(value, addSubtractValue)) { return; }
                // Lock the selection on the first non-zero shift so later deltas land on the same
                // points even if the grid selection moves.
                if (!ShiftPending) { dataService.RecordedPoints.LockSelectionRange(); }

                // Only the difference is added. Moving the value from 2 to 5 adds 3, since 2 is
                // already in the points.
                double delta = value - appliedShift;
                if (!Utilities.AboutEqual(delta, 0)) { dataService.RecordedPoints.Add(delta); }
                appliedShift = value;

                // When the new value brings the shift back to zero, release the lock taken at the
                // start.
                if (!ShiftPending) { dataService.RecordedPoints.UnlockSelectionRange(); }
                Set(ref addSubtractValue, value);
                RaiseEnabled();
            }
        }

        public static DoubleCollection Ticks
        {
            get
            {
                DoubleCollection doubles = new DoubleCollection();
                // Lists each whole number from the rounded-up minimum to the maximum interval that
                // is a multiple of the tick frequency, e.g. minimum 1.5, maximum 20, frequency 5
                // gives 5, 10, 15, 20. A frequency of 0 would divide by zero.
                for (int i = (int)Math.Ceiling(Settings.Default.MinimumInterval); i <= Settings.Default.MaxInterval; i++)
                {
                    if (i % Settings.Default.RecordEditTickFrequency == 0)
                    {
                        doubles.Add(i);
                    }
                }
                return (doubles);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads and processes the recorded data for editing. LightningChart does validations and drawing.
        /// </summary>
        public bool Initialize()
        {
            // Initializing the Chart Context Menu
            if (createChartManager.CreateChart.Chart.ContextMenu == null)
            {
                // Reuse an existing chart menu so other items on it are kept; Cleanup removes only
                // the two items added here.
                createChartManager.CreateChart.Chart.ContextMenu = new ContextMenu();
            }

            insertMenuItem = new MenuItem()
            {
                Header = UIStrings.RecordEditInsert,
                Command = RecordedPointInsertCommand,
                InputGestureText = "Ins"
            };
            deleteMenuItem = new MenuItem()
            {
                Header = UIStrings.RecordEditDelete,
                Command = RecordedPointDeleteCommand,
                InputGestureText = "Del"
            };
            createChartManager.CreateChart.Chart.ContextMenu.Items.Add(insertMenuItem);
            createChartManager.CreateChart.Chart.ContextMenu.Items.Add(deleteMenuItem);
            createChartManager.CreateChart.Chart.ContextMenu.Opened += ChartContextMenu_Opened;

            // Everything is initialized in the Data Service
            InitialiseInterval((int)profile.RecordedSample.Interval);

            // Record Page can add and delete in any mode.
            createChartManager.CreateChart.Chart.KeyDown -= Chart_KeyDown;
            // Removing before adding keeps a repeated Initialize from attaching the handler twice.
            createChartManager.CreateChart.Chart.KeyDown += Chart_KeyDown;

            // This is the essential conversion from profile to record points and graph points
            if (isSpeed)
            {
                // In speed mode the points edited are the speed values, so the grid and chart show
                // speed, not position.
                unfilteredRecordedSample = new Sample(profile.RecordedSample.Speed);
            }
            else
            {
                unfilteredRecordedSample = new Sample(profile.RecordedSample);
            }

            // Getting the Recorded points all ready to show
            dataService.RecordedPoints.AddSample(unfilteredRecordedSample);
            // Points are loaded before StartEditing; on false InEdit is not set and the caller
            // must not treat the session as started.
            if (!createChartManager.StartEditing(profile, isSpeed))
            {
                // StartEditing could not find a series for this profile.
                // Abort the edit session instead of dereferencing a null series.
                Log.ErrorFormat(
                    "RecordEditViewModel: Initialize: no chart series for profile {0} ({1}); the edit session was not started.",
                    profile.Name, profile.Id);
                return false;
            }
            dataService.InEdit = true;
            return true;
        }

        /// <summary>
        /// Save changes made to the recorded data and copy positions back to the recorded sample (points->sample).
        /// </summary>
        private void Save()
        {
            // Guard for cases when the initialization collapsed (for example, no matching series).
            // Rather than silently rewrite the sample as empty or incorrect values, leave
            // the profile unchanged and let the user know the save failed.
            var editSeries = createChartManager.CreateChart.EditPositionSeries;
            if (editSeries == null)
            {
                Log.ErrorFormat(
                    "RecordEditViewModel: Save: no chart series for profile {0} ({1}); the profile was left unchanged.",
                    profile.Name, profile.Id);
                dialogService.MessageDialog(ErrorStrings.EditSaveError, MessageKind.Error);
                return;
            }

            // To avoid getting duplicate velocity calcs we will use a series of silencing in the sample
            profile.RecordedSample.BeginUpdate();
            // BeginUpdate defers the sample's change events, so setting interval, values and speed
            // raises one round of recalculation at EndUpdate, not one per assignment.
            profile.RecordedSample.Interval = Interval;

            // Rewrite the sample's position values with the edited values
            profile.RecordedSample.YValues = editSeries.SamplesDouble.ToList();
            // Speed is rebuilt from the edited positions after they are written, so it must follow
            // the YValues assignment.
            profile.RecordedSample.SetSpeedFromPosition();

            // Trigger the events
            profile.RecordedSample.EndUpdate();

            // Close out.
            Cancel();
        }

        /// <summary>
        /// If the user wants to not save, this does everything but that.
        /// </summary>
        private void Cancel()
        {
            // Edit in progress is done
            createChartManager.StopEditing();
            // Cleanup resets and clears the shared recorded points, so Save must copy the series
            // before this runs.
            Cleanup();
            dataService.InEdit = false;
            Messenger.Default.Send(new RecordEditCompleteMessage());
        }

        /// <summary>
        /// Applies the currently edited data to the underlying recorded data, then resets the gain to 0.
        /// </summary>
        private void GainApply()
        {
            dataService.RecordedPoints.ApplyGain();
            // Setting FilterGain to 0 after ApplyGain makes the applied result the new baseline
            // and ends the pending state.
            FilterGain = 0;
        }

        /// <summary>
        /// Throws away the currently edited data under Gain and resets the gain to 0.
        /// </summary>
        private void GainCancel()
        {
            FilterGain = 0;
        }

        /// <summary>
        /// Keeps the applied shift, unlocks the selection range and resets the shift value to 0.
        /// </summary>
        private void Add()
        {
            dataService.RecordedPoints.UnlockSelectionRange();
            // The shift stays in the points; clearing appliedShift only makes it permanent, so
            // ShiftCancel can no longer reverse it.
            appliedShift = 0;

            // Written to the field directly; going through the property would apply a delta of
            // minus the shift.
            addSubtractValue = 0;
            RaisePropertyChanged("AddSubtractValue");
            RaiseEnabled();
        }

        /// <summary>
        /// Subtracts the AddSubtractValue from the selected recorded points.
        /// </summary>
        private void Subtract()
        {
            // The shift is already in the points, so it is taken back as well: a shift of 5 leaves
            // the points 5 below where they were before it.
            dataService.RecordedPoints.Subtract(appliedShift + AddSubtractValue);
            dataService.RecordedPoints.UnlockSelectionRange();
            appliedShift = 0;
            addSubtractValue = 0;
            RaisePropertyChanged("AddSubtractValue");
            RaiseEnabled();
        }

        /// <summary>
        /// Reverses whatever shift had been applied, and returns the value to 0.
        /// </summary>
        private void ShiftCancel()
        {
            if (!Utilities.AboutEqual(appliedShift, 0))
            {
                // Reverse the net shift in one step before unlocking the selection it was applied
                // to.
                dataService.RecordedPoints.Add(-appliedShift);
            }
            dataService.RecordedPoints.UnlockSelectionRange();
            appliedShift = 0;
            addSubtractValue = 0;
            RaisePropertyChanged("AddSubtractValue");
            RaiseEnabled();
        }

        /// <summary>
        /// Accepts the edited Interval.
        /// </summary>
        private void PointIntervalApply()
        {
            originalInterval = -1;
            RaisePropertyChanged("Interval");
            RaiseEnabled();
        }

        /// <summary>
        /// Restores the original Interval.
        /// </summary>
        private void PointIntervalCancel()
        {
            // Restore only if an edit was pending; -1 is the marker, not an interval.
            if (originalInterval >= 0) { dataService.RecordedPoints.Interval = originalInterval; }
            originalInterval = -1;
            RaisePropertyChanged("Interval");
            RaiseEnabled();
        }

        /// <summary>
        /// Applies the TimeAdjust values to the recorded points
        /// </summary>
        private void TimeAdjustApply()
        {
            dataService.RecordedPoints.TimeAdjustApply();
            // Applying first, then zeroing, keeps the adjustment from being applied twice or lost.
            TimeAdjust = 0;
        }

        /// <summary>
        /// Discards the currently edited values for TimeAdjust, and sets the value back to 0.
        /// </summary>
        private void TimeAdjustCancel()
        {
            TimeAdjust = 0;
        }

        /// <summary>
        /// Applies the set value to the edited items for PositionScale.
        /// </summary>
        private void PointScaleApply()
        {
            dataService.RecordedPoints.PositionScaleApply();
            // 100 is the neutral scale, so resetting after apply leaves no pending scale.
            PositionScale = 100;
        }

        /// <summary>
        /// Discards the editing for the PointScale values, and sets the value back to 100.
        /// </summary>
        private void PointScaleCancel()
        {
            PositionScale = 100;
        }

        #endregion

        #region Event Handlers

        private void KeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                dataService.RecordedPoints.Delete();
                e.Handled = true;
            }
            else if (e.Key == Key.Insert)
            {
                dataService.RecordedPoints.Insert();
                e.Handled = true;
            }
            else if (e.Key == Key.C)
            {
                // Plain C and V keys pass through unhandled; only Ctrl with them copies or pastes.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    dataService.RecordedPoints.Copy();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.V)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    dataService.RecordedPoints.Paste();
                    e.Handled = true;
                }
            }
        }

        private void Chart_KeyDown(object sender, KeyEventArgs e)
        {
            KeyDown(e);
        }

        private void SelectionChanged(DataGridSelectionChangedEventArgs e)
        {
            // No change to the selection during a filter
            if (FilterGain != 0) { return; }

            // We need to identify the point we went to, the point we left, and all points we selected or deselected
            List<DataGridPoint> selectionChanged = new List<DataGridPoint>();
            foreach (SelectionInfo info in e.SelectionInfos)
            {
                if (info.AddedItems.Count > 0)
                {
                    foreach (DataGridPoint p in info.AddedItems)
                    {
                        selectionChanged.Add(p);
                    }
                }
                if (info.RemovedItems.Count > 0)
                {
                    foreach (DataGridPoint p in info.RemovedItems)
                    {
                        selectionChanged.Add(p);
                    }
                }
            }
            createChartManager.ChangeRecordedSelection(selectionChanged);
        }

        #endregion

        #region Editing
        #region Delete/Insert/Copy/Paste

        /// <summary>
        /// This and the other three here are mostly pass through commands
        /// </summary>
        public RelayCommand RecordedPointDeleteCommand
        {
            get
            {
                // The command captures the RecordedPoints instance existing at first access; a
                // replaced instance is not picked up.
                return recordedPointDeleteCommand ??
                  (recordedPointDeleteCommand = new RelayCommand(dataService.RecordedPoints.Delete,
                    () => dataService.RecordedPoints != null && dataService.RecordedPoints.HasSelection));
            }
        }

        public RelayCommand RecordedPointInsertCommand
        {
            get { return recordedPointInsertCommand ?? (recordedPointInsertCommand = new RelayCommand(dataService.RecordedPoints.Insert, () => true)); }
        }

        public RelayCommand RecordedPointCopyCommand
        {
            get 
            {
                return recordedPointCopyCommand ?? 
                  (recordedPointCopyCommand = new RelayCommand(dataService.RecordedPoints.Copy,
                    () => dataService.RecordedPoints != null && dataService.RecordedPoints.HasSelection));
            }
        }

        public RelayCommand RecordedPointPasteCommand
        {
            get { return recordedPointPasteCommand ?? (recordedPointPasteCommand = new RelayCommand(dataService.RecordedPoints.Paste, () => true)); }
        }

        #endregion
        #region Insert/Delete Context Menu

        private void ChartContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (dataService.RecordedPoints == null || dataService.RecordedPoints.Count == 0) { return; }
            ContextMenu cm = sender as ContextMenu;
            foreach (MenuItem mi in cm.Items)
            {
                // Matches by prefix because the header gains a range suffix after the first
                // opening; a header shorter than the insert text would make Substring throw.
                if (Equals(UIStrings.RecordEditInsert, mi.Header.ToString().Substring(0, UIStrings.RecordEditInsert.Length)))
                {
                    mi.Header = string.Format("{0}: {1}", UIStrings.RecordEditInsert, dataService.RecordedPoints.GetRange());
                }
            }
        }
        #endregion

        public override void Cleanup()
        {
            if (createChartManager != null)
            {
                // Clears the shared recorded points so the next edit session starts empty.
                dataService.RecordedPoints.Reset();
                dataService.RecordedPoints.Clear();
                createChartManager.CreateChart.Chart.ContextMenu.Opened -= ChartContextMenu_Opened;
                if (insertMenuItem != null)
                {
                    createChartManager.CreateChart.Chart.ContextMenu.Items.Remove(insertMenuItem);
                    insertMenuItem = null;
                }
                if (deleteMenuItem != null)
                {
                    createChartManager.CreateChart.Chart.ContextMenu.Items.Remove(deleteMenuItem);
                    deleteMenuItem = null;
                }
                createChartManager.CreateChart.Chart.KeyDown -= Chart_KeyDown;
            }
            base.Cleanup();
        }
        #endregion
    }
}

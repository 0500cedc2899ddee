/*
 * Backs the axes view by building a tree of AxisTreeItem entries from the data service's selected
 * project, keeping the selected axis on the data service, and exposing relay commands for motor
 * connection, homing and spline loading. Load and UnLoad work as a pair: they attach and detach
 * handlers on the project's axis collection, on each axis's PropertyChanged and on its homing
 * parameters' ErrorsChanged, and SelectedProjectChanged runs them in that order.
 * Connection-service property changes and ConnectionsChangedMessage broadcasts both lead to
 * RaiseMotorInfo, which refreshes the serial, the address and the connection-dependent commands.
 * LoadMotors fills LoadAxes through LoadMotor, writes the splines of each collected axis, then
 * passes that list to a dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CoolMuscle.Communication;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CyreNia.Localization;
using CyreNia.Model;
using CyreNia.Properties;
using CyreNia.Services;
using Axis = CyreNia.Model.Axis;

namespace CyreNia.ViewModel
{
    public class AxesViewModel : MyViewModelBase
    {
        /// <summary>
        /// The commands are created before the event subscriptions and before Load, because the
        /// handlers call RaiseCanExecuteChanged on them. Their predicates read SelectedItem and the
        /// connection service on each query, so they only stay current through those explicit
        /// raises.
        /// </summary>
        public AxesViewModel(IDataService dataService, IDialogService dialogService, IConnectionService connectionService) :
            base(dataService, dialogService)
        {
            cService = connectionService;
            loadAxes = new List<Axis>();
            ConnectCommand = new RelayCommand(Connect, () => SelectedItem != null && SelectedItem.HasConnectionInfo && !SelectedItem.IsConnected);
            DisconnectCommand = new RelayCommand(Disconnect, () => SelectedItem != null && SelectedItem.HasConnectionInfo && SelectedItem.IsConnected);
            NewCommand = new RelayCommand(dataService.AxisNew);
            DuplicateCommand = new RelayCommand(dataService.AxisDuplicate, () => SelectedItem != null);
            DeleteCommand = new RelayCommand(dataService.AxisDelete, () => SelectedItem != null);
            LoadMotorCommand = new RelayCommand(() => LoadMotors(SelectedItem), () => SelectedItem != null && SelectedItem.IsConnected);
            LoadMotorAllCommand = new RelayCommand(() => LoadMotors(null), CanLoadAllMotors);
            GoHomeAxisCommand = new RelayCommand(GoHomeAxis, () => SelectedItem != null && SelectedItem.IsConnected);
            HomeAxisCommand = new RelayCommand(HomeAxis, CanHomeAxis);
            WriteHomeParametersCommand = new RelayCommand(WriteHomeParameters, CanHomeAxis);
            ReadAxisHomeParameters = new RelayCommand(ReadHomeParameters, () => SelectedItem != null && SelectedItem.IsConnected);
            ResetResponsivenessCommand = new RelayCommand(ResetResponsiveness);
            FindMotorsCommand = new RelayCommand(FindMotors, CanFindMotors);
            // The search status, SearchingForMotors and the find command state are refreshed from
            // here only when the connection service implements INotifyPropertyChanged.
            if (cService is INotifyPropertyChanged notify)
                notify.PropertyChanged += ConnectionService_PropertyChanged;
            Messenger.Default.Register<ConnectionsChangedMessage>(this, ConnectionsChanged);
            // Load leaves the tree empty when no project is selected.
            Load();
        }

        #region Public Properties

        /// <summary>
        /// Holds the axes that the latest LoadMotors run gave spline data, in the order they were
        /// first found. The list is cleared and refilled in place, so the setter and its change
        /// notification are not used by that run.
        /// </summary>
        public List<Axis> LoadAxes
        {
            get => loadAxes;
            private set => Set(ref loadAxes, value);
        }

        public RelayCommand ConnectCommand { get; private set; }
        public RelayCommand DisconnectCommand { get; private set; }
        public RelayCommand NewCommand { get; private set; }
        public RelayCommand DuplicateCommand { get; private set; }
        public RelayCommand DeleteCommand { get; private set; }
        public RelayCommand LoadMotorCommand { get; private set; }
        public RelayCommand LoadMotorAllCommand { get; private set; }
        public RelayCommand GoHomeAxisCommand { get; private set; }
        public RelayCommand HomeAxisCommand { get; private set; }
        public RelayCommand WriteHomeParametersCommand { get; private set; }
        public RelayCommand ReadAxisHomeParameters { get; private set; }
        public RelayCommand ResetResponsivenessCommand { get; private set; }
        public RelayCommand FindMotorsCommand { get; private set; }

        public ObservableCollection<Connection> Motors => cService.Connections;
        /// <summary>
        /// The getter and setter both go through SelectedItem, so with no selection the getter
        /// returns null and the setter ignores the value.
        /// </summary>
        public string MotorSerial
        {
            get { return SelectedItem?.SerialNo; }
            set
            {
                if (SelectedItem == null) return;
                // Blank input becomes null and other input is trimmed, so setting " M1 " on an
                // axis whose serial is "M1" returns early without changing anything.
                var serial = string.IsNullOrWhiteSpace(value) ? null : value.Trim();
                if (Equals(serial, SelectedItem.SerialNo)) return;

                // The selected axis is first released from its current connection info, then bound
                // again below.
                if (SelectedItem.HasConnectionInfo) 
                    cService.RemoveConnectionInfo(SelectedItem);
                if(serial != null)
                {
                    var connection = cService.Connections.FirstOrDefault(c => Equals(c.SerialNo, serial));
                    if (connection != null)
                    {
                        // A connection already attached to another axis is released from it before
                        // it is attached to this axis.
                        if (connection.HasAxis) cService.RemoveConnectionInfo(connection);
                        cService.AddConnectionInfo(SelectedItem, serial);
                    }
                    else SelectedItem.SerialNo = serial;
                }
                RaiseMotorInfo();
            }
        }

        /// <summary>
        /// Looks up the connection by serial on each read. It returns "-" when there is no
        /// selection, no serial, no matching connection or a blank address.
        /// </summary>
        public string MotorAddress
        {
            get
            {
                var serial = MotorSerial;
                var c = serial == null ? null : cService.Connections.FirstOrDefault(x => Equals(x.SerialNo, serial));
                return c == null || string.IsNullOrWhiteSpace(c.Address) ? "-" : c.Address;
            }
        }

        public bool SearchingForMotors => cService.IsSearching;

        /// <summary>
        /// Disables searching while a search runs. ConnectionService_PropertyChanged re-evaluates
        /// it when IsSearching changes.
        /// </summary>
        private bool CanFindMotors() => !cService.IsSearching;

        private void FindMotors()
        {
            cService.Refresh();
            RaiseMotorInfo();
        }

        public string SearchStatus => cService.SearchStatus;

        /// <summary>
        /// A SearchStatus change is only forwarded. An IsSearching change also re-enables or
        /// disables the find command and refreshes serial and address, so they re-read the
        /// connection list when a search starts or ends.
        /// </summary>
        private void ConnectionService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IConnectionService.SearchStatus))
                base.RaisePropertyChanged(nameof(SearchStatus));
            if (e.PropertyName != nameof(IConnectionService.IsSearching)) return;
            base.RaisePropertyChanged(nameof(SearchingForMotors));
            FindMotorsCommand.RaiseCanExecuteChanged();
            RaiseMotorInfo();
        }
        private void ConnectionsChanged(ConnectionsChangedMessage message)
        {
            RaiseMotorInfo();
        }
        /// <summary>
        /// Refreshes only the bindings and commands that depend on connections. Selection and
        /// homing commands are refreshed by SelectedItem and Axis_PropertyChanged.
        /// </summary>
        private void RaiseMotorInfo()
        {
            RaisePropertyChanged(nameof(MotorSerial));
            RaisePropertyChanged(nameof(MotorAddress));
            ConnectCommand.RaiseCanExecuteChanged();
            DisconnectCommand.RaiseCanExecuteChanged();
            LoadMotorAllCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Requires a selected project with at least one connected axis.
        /// </summary>
        private bool CanLoadAllMotors() => dataService.SelectedProject != null &&
                                           dataService.SelectedProject.Axes.Any(x => x.IsConnected);

        /// <summary>
        /// A null axis means every connected axis of the project that Load captured. Axes whose
        /// profiles give no data are left out of LoadAxes. If none are collected, nothing is
        /// written and no dialog opens. The EEP writes run only after every axis has been prepared.
        /// </summary>
        private void LoadMotors(Axis axis)
        {
            if (dataService.SelectedProject == null)
                return;    

            List<Axis> axes = new List<Axis>();
            if (axis != null) // Do a single axis
            {
                axes.Add(axis);
            }
            else // Do all
            {
                axes = selectedProject.Axes.Where(x => x.IsConnected).ToList();
            }

            // Loop through the axes and load
            LoadAxes.Clear();
            foreach (Axis a in axes)
            {
                LoadMotor(a);
            }
            if (LoadAxes.Count == 0)
                return;

            // Now do the writing that will take time
            foreach (Axis a in LoadAxes)
            {
                a.Motor.Spline.EEPSplines_WriteToEEP();    
            }
            dialogService.LoadMotorDialog(LoadAxes);
        }

        /// <summary>
        /// Clears the motor's spline table, then adds one entry for each profile bound to this
        /// axis, going through the shows in order and then their profiles. Each matching profile
        /// takes exactly one slot. A profile without usable data gets an empty entry with interval
        /// 100 but does not put the axis into LoadAxes.
        /// </summary>
        private void LoadMotor(Axis axis)
        {
            if (axis == null || !axis.IsConnected || dataService.SelectedProject == null)
                return;

            axis.Motor.Spline.EEPSplines_Clear();

            foreach (Show show in dataService.SelectedProject.Shows)
            {
                if (show.Profiles == null)
                    continue;

                foreach (Profile p in show.Profiles.Where(x => Equals(x.AxisId, axis.Id)))
                {
                    // Keeps every MarkerInterval-th Y value, scales it by PositionMultiple and
                    // uses Interval times MarkerInterval as the interval. Example: with
                    // MarkerInterval 4 and Interval 25, the values at indices 0, 4 and 8 are kept,
                    // 1.5 with a multiple of 100 becomes 150, and the interval is 100. Math.Round
                    // rounds halves to even, so 0.5 with a multiple of 5 gives 2.
                    if (p.SplineSource == SplineGenerationSource.FixedInterval && p.Fis != null && p.Fis.Count > 0 &&
                          p.Fis.MarkerInterval > 0)
                    {
                        axis.Motor.Spline.EEPSplines_Add(p.Fis.YValues.Where((x, i) => i % p.Fis.MarkerInterval == 0).
                          Select(x => (int)Math.Round(x * axis.AxisProperties.PositionMultiple)).ToArray(), (int)Math.Round(p.Fis.Interval * p.Fis.MarkerInterval));
                        // The Id check adds the axis only once, even when several of its profiles
                        // produce data.
                        if (LoadAxes.FirstOrDefault(x => x.Id.Equals(axis.Id)) == null)
                            LoadAxes.Add(axis);
                    }
                    else if (p.SplineSource == SplineGenerationSource.Recorded && p.RecordedSample != null &&
                               p.RecordedSample.Count > 0)
                    {
                        // Recorded samples are all kept, not thinned. Only the scaling and the
                        // rounding of the interval apply.
                        axis.Motor.Spline.EEPSplines_Add(p.RecordedSample.YValues.
                          Select(x => (int)Math.Round(x * axis.AxisProperties.PositionMultiple)).ToArray(),
                          (int)Math.Round(p.RecordedSample.Interval));
                        if (LoadAxes.FirstOrDefault(x => x.Id.Equals(axis.Id)) == null)
                            LoadAxes.Add(axis);
                    }
                    else
                    {
                        axis.Motor.Spline.EEPSplines_Add(new int[] { }, 100);
                    }
                }
            }
        }

        /// <summary>
        /// Reads and writes go straight to dataService.SelectedAxis. Assigning the same instance
        /// does nothing. A different instance refreshes the serial and address bindings and the
        /// selection-dependent commands.
        /// </summary>
        public Axis SelectedItem
        {
            get => dataService.SelectedAxis;
            set
            {
                if (!ReferenceEquals(dataService.SelectedAxis, value))
                {
                    dataService.SelectedAxis = value;
                    RaisePropertyChanged(nameof(SelectedItem));
                    RaisePropertyChanged(nameof(MotorSerial));
                    RaisePropertyChanged(nameof(MotorAddress));
                    DuplicateCommand.RaiseCanExecuteChanged();
                    DeleteCommand.RaiseCanExecuteChanged();
                    LoadMotorAllCommand.RaiseCanExecuteChanged();
                    LoadMotorCommand.RaiseCanExecuteChanged();
                    ConnectCommand.RaiseCanExecuteChanged();
                    DisconnectCommand.RaiseCanExecuteChanged();
                    GoHomeAxisCommand.RaiseCanExecuteChanged();
                    HomeAxisCommand.RaiseCanExecuteChanged();
                    WriteHomeParametersCommand.RaiseCanExecuteChanged();
                    ReadAxisHomeParameters.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Load and UnLoad replace the backing field directly, so SelectedProjectChanged raises the
        /// notification for this property.
        /// </summary>
        public ObservableCollection<AxisTreeItem> AxisTreeItems
        {
            get => ati;
            private set => Set(ref ati, value);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Stores the project so that UnLoad detaches from the same Axes collection even after
        /// dataService.SelectedProject has moved on. The first tree item is selected when any
        /// exist.
        /// </summary>
        private void Load()
        {
            selectedProject = dataService.SelectedProject;
            ati = new ObservableCollection<AxisTreeItem>();
            if (selectedProject == null)
                return;
            selectedProject.Axes.CollectionChanged += Axes_CollectionChanged;
            foreach (Axis a in selectedProject.Axes)
            {
                a.PropertyChanged += Axis_PropertyChanged;
                a.AxisHomingParameters.ErrorsChanged += Homing_ErrorsChanged;
                ati.Add(new AxisTreeItem(a, this));
            }

            if (ati.Count > 0)
                ati[0].IsSelected = true;
        }

        /// <summary>
        /// Per-axis handlers are detached through the tree items. Afterwards ati is null, so Load
        /// has to run before SelectedAxisChanged or Axes_CollectionChanged touch the tree.
        /// </summary>
        private void UnLoad()
        {
            if (selectedProject != null)
            {
                selectedProject.Axes.CollectionChanged -= Axes_CollectionChanged;
                selectedProject = null;
            }
            if (ati != null)
            {
                foreach (AxisTreeItem item in ati)
                {
                    item.Axis.PropertyChanged -= Axis_PropertyChanged;
                    item.Axis.AxisHomingParameters.ErrorsChanged -= Homing_ErrorsChanged;
                }
                ati.Clear();
                ati = null;
            }
        }

        /// <summary>
        /// Any exception from unloading or from base cleanup is swallowed here.
        /// </summary>
        public override void Cleanup()
        {
            try
            {
                UnLoad();
                base.Cleanup();
            }
            catch (Exception)
            {
            }
        }

        protected override void ModeChanged()
        {   // Connect to all controllers when we enter this view
            // Other modes leave the controllers as they are.
            if (dataService.Mode == Modes.Axes)
                dataService.RefreshControllers();
        }

        /// <summary>
        /// UnLoad runs before Load so that the old project's handlers are removed before the new
        /// ones are attached. The notifications follow because Load writes the fields without
        /// raising them.
        /// </summary>
        protected override void SelectedProjectChanged()
        {
            UnLoad();
            Load();
            RaisePropertyChanged(nameof(AxisTreeItems));
            RaisePropertyChanged(nameof(SelectedItem));
            RaisePropertyChanged(nameof(MotorSerial));
            RaisePropertyChanged(nameof(MotorAddress));
        }

        /// <summary>
        /// Only IsConnected matters here. Raising SelectedItem makes bindings re-read the selected
        /// axis's state whichever axis sent the event.
        /// </summary>
        private void Axis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Axis.IsConnected))
            {
                RaisePropertyChanged(nameof(SelectedItem));
                LoadMotorAllCommand.RaiseCanExecuteChanged();
                LoadMotorCommand.RaiseCanExecuteChanged();
                ConnectCommand.RaiseCanExecuteChanged();
                DisconnectCommand.RaiseCanExecuteChanged();
                GoHomeAxisCommand.RaiseCanExecuteChanged();
                HomeAxisCommand.RaiseCanExecuteChanged();
                WriteHomeParametersCommand.RaiseCanExecuteChanged();
                ReadAxisHomeParameters.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Only Add and Remove are handled. Other collection actions leave the tree unchanged.
        /// </summary>
        private void Axes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            AxisTreeItem newAti;
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // Added items go in at NewStartingIndex, moving one place on for each further
                    // item. When the index is -1 or past the end, they are appended instead.
                    // Example: adding two axes at index 1 of a three-item tree places them at 1
                    // and 2, and the one at 2 is selected.
                    int startIndex = e.NewStartingIndex;
                    newAti = null;
                    foreach (Axis a in e.NewItems)
                    {
                        a.PropertyChanged += Axis_PropertyChanged;
                        a.AxisHomingParameters.ErrorsChanged += Homing_ErrorsChanged;
                        newAti = new AxisTreeItem(a, this);
                        if (startIndex >= 0 && startIndex <= ati.Count)
                            ati.Insert(startIndex++, newAti);
                        else
                            ati.Add(newAti);
                    }
                    if (newAti != null)
                        newAti.IsSelected = true;
                    else if (ati.Count > 0)
                        ati[ati.Count - 1].IsSelected = true;
                    break;

                // Each removed axis drops the tree items that share its Id. If one of them was
                // selected, the item just above it takes the selection: removing the selected
                // index 2 selects index 1, and removing index 0 selects the new index 0.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (Axis a in e.OldItems)
                    {
                        int indexSelected = -1;
                        foreach (AxisTreeItem item in ati.Where(x => x.Axis.Id.Equals(a.Id)).ToList())
                        {
                            if (item.IsSelected)
                                indexSelected = Math.Max(0, ati.IndexOf(item) - 1);
                            item.IsSelected = false;
                            a.PropertyChanged -= Axis_PropertyChanged;
                            a.AxisHomingParameters.ErrorsChanged -= Homing_ErrorsChanged;
                            ati.Remove(item);
                        }
                        // An empty tree clears the selection and leaves the handler at once, so
                        // any further removed axes in this event are not processed.
                        if (ati.Count == 0)
                        {
                            SelectedItem = null;
                            return;
                        }
                        else if (indexSelected >= 0 && indexSelected < ati.Count)
                            ati[indexSelected].IsSelected = true;

                        // Clears the selection if it still refers to the removed axis.
                        if (Equals(SelectedItem, a))
                            SelectedItem = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// The command states update afterwards through Axis_PropertyChanged, once the axis raises
        /// IsConnected.
        /// </summary>
        private async void Connect()
        {
            if (SelectedItem.IsConnected)
                return;
            await cService.ConnectWithProgressAsync(SelectedItem);
        }

        private void Disconnect()
        {
            if (!SelectedItem.IsConnected)
                return;
            cService.Disconnect(SelectedItem, true);
        }

        /// <summary>
        /// Sends a fixed command string straight to the motor. Unlike HomeAxis, it does not check
        /// the homing parameters first.
        /// </summary>
        private void GoHomeAxis()
        {
            SelectedItem.Motor.Write("|1\r");
        }
        /// <summary>
        /// Validation errors on the homing parameters block homing and writing.
        /// Homing_ErrorsChanged re-evaluates this check.
        /// </summary>
        private bool CanHomeAxis() => SelectedItem != null && SelectedItem.IsConnected
                                                 && !SelectedItem.AxisHomingParameters.HasErrors;

        /// <summary>
        /// A second check beyond HasErrors. On failure it shows an error dialog, and the caller
        /// must stop.
        /// </summary>
        private bool HomingFitsMotor(AxisHomingParameters ahp)
        {
            if (ahp.FitsMotor) // No errors or warnings
                return true;

            dialogService.MessageDialog(ErrorStrings.HomingOutOfRange, MessageKind.Error);
            return false;  // There is a warning or error.
        }

        private void Homing_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            HomeAxisCommand.RaiseCanExecuteChanged();
            WriteHomeParametersCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Stops if the parameters don't fit the motor. Otherwise it stores each value as a short
        /// in the motor's K array and CML.HomeSensor, then sends them all in one command string
        /// built from that array.
        /// </summary>
        private void WriteHomeParameters()
        {
            MotorConnection mc = SelectedItem.Motor;
            AxisHomingParameters ahp = SelectedItem.AxisHomingParameters;
            if (!HomingFitsMotor(ahp))
                return;
            mc.CML.HomeSensor = (short)ahp.K27HomingInput;
            mc.K[45] = (short)ahp.K45HomingDirection;
            mc.K[46] = (short)ahp.K46HomingMethod;
            mc.K[47] = (short)ahp.K47HomingTorque;
            mc.K[48] = (short)ahp.K48HomingOffset;
            mc.K[42] = (short)ahp.K42HomingSpeed;

            string cmd = string.Format("K45.1={0}\rK46.1={1}\rK47.1={2}\rK48.1={3}\rK42.1={4}\rK27.1={5}\r",
                  mc.K[45], mc.K[46], mc.K[47], mc.K[48], mc.K[42], mc.K[27]);
            mc.Write(cmd);
        }

        /// <summary>
        /// Passes the parameters directly to CML.Home, without storing them in the K array as
        /// WriteHomeParameters does.
        /// </summary>
        private void HomeAxis()
        {
            AxisHomingParameters ahp = SelectedItem.AxisHomingParameters;
            if (!HomingFitsMotor(ahp))
                return;
            SelectedItem.Motor.CML.Home((short)ahp.K45HomingDirection, (short)ahp.K46HomingMethod,
                  (short)ahp.K27HomingInput, (short)ahp.K47HomingTorque,
                  (short)ahp.K48HomingOffset, (short)ahp.K42HomingSpeed);
        }


        /// <summary>
        /// Restores the filter value from the application settings default.
        /// </summary>
        private void ResetResponsiveness()
        {
            if (SelectedItem == null)
                return;
            SelectedItem.AxisProperties.K39Filter = Settings.Default.K39Filter;
        }

        /// <summary>
        /// The reverse of WriteHomeParameters' local assignments: it copies the motor object's K
        /// values and CML.HomeSensor into the axis's homing parameters. No command is written to
        /// the motor here.
        /// </summary>
        private void ReadHomeParameters()
        {
            Axis a = SelectedItem;
            a.AxisHomingParameters.K45HomingDirection = a.Motor.K[45];
            a.AxisHomingParameters.K46HomingMethod = a.Motor.K[46];
            a.AxisHomingParameters.K47HomingTorque = a.Motor.K[47];
            a.AxisHomingParameters.K48HomingOffset = a.Motor.K[48];
            a.AxisHomingParameters.K27HomingInput = a.Motor.CML.HomeSensor;
            a.AxisHomingParameters.K42HomingSpeed = a.Motor.K[42];
        }

        /// <summary>
        /// Clears the selection on every tree item, then selects the one whose Id matches the data
        /// service's axis. A null axis leaves nothing selected.
        /// </summary>
        protected override void SelectedAxisChanged()
        {
            ati.ToList().ForEach(x => x.IsSelected = false);  // unselect anything in the tree
            if (dataService.SelectedAxis == null)
                return;
            AxisTreeItem i = ati.FirstOrDefault(x => x.Axis.Id.Equals(dataService.SelectedAxis.Id));
            if (i != null)
                i.IsSelected = true;
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// Null between UnLoad and the next Load.
        /// </summary>
        private ObservableCollection<AxisTreeItem> ati;
        private readonly IConnectionService cService;
        /// <summary>
        /// The project whose Axes collection currently has Axes_CollectionChanged attached.
        /// </summary>
        private Project selectedProject;
        private List<Axis> loadAxes;

        #endregion
    }
}

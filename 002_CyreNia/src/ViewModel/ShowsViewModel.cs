/*
 * Keeps a tree of show items in step with the data service's selected project and selection, and
 * exposes the show, profile, media and motion commands for that tree. The constructor calls Load,
 * which builds one ShowTreeItem per show and subscribes to the project's Shows collection and to
 * the chart's first line cursor. A project switch runs UnLoad then Load again, and Cleanup runs
 * UnLoad. Pressing the chart cursor arms a single mouse-up handler that moves the axes to the
 * cursor's time. The data service's StartTime is held in thousandths of a second, while shows and
 * media seeking use seconds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using ElvaRo.WPF.Charting.Views.ViewXY;
using CyreNia.Localization;
using CyreNia.Model;
using CyreNia.Properties;
using CyreNia.Services;

namespace CyreNia.ViewModel
{
	public class ShowsViewModel : MyViewModelBase
	{
	    /// <summary>
	    /// The edit currently in progress, if any. Setting this to null calls Cleanup on the
	    /// previous edit.
	    /// </summary>
	    private RecordEditViewModel recordEditViewModel;
        private CreateChartManager createChartManager;
        private readonly IMediaService mediaService;
        private RelayCommand profileClearCommand;
        private RelayCommand profileFixedIntervalImportCommand;
        private RelayCommand profileLoadCommand;
        private RelayCommand profileSaveCommand;
        private RelayCommand showsDeleteCommand;
        private RelayCommand showsNewCommand;
        private RelayCommand showImportCommand;
        private RelayCommand allshowsImportCommand;
		private RelayCommand showRunToCommand;
        private RelayCommand startShowCommand;
        private RelayCommand stopShowCommand;
        private RelayCommand setMediaLocationCommand;
        private RelayCommand clearMediaLocationCommand;
	    /// <summary>
	    /// Either a Show or a Profile from the tree, or null. Most command predicates and
	    /// IsSelectedProfile are based on its runtime type.
	    /// </summary>
	    private IModel selectedItem;
        private Project selectedProject;
	    /// <summary>
	    /// Holds one item per show, in the same order as selectedProject.Shows.
	    /// Shows_CollectionChanged relies on that order when it inserts at NewStartingIndex.
	    /// </summary>
	    private ObservableCollection<ShowTreeItem> sti;

	    /// <summary>
	    /// StartEdit replaces this with "Position" or "Speed" when an edit begins.
	    /// </summary>
	    private string editTypeHeading = "Position";
        public ShowsViewModel(IDataService dataService, IDialogService dialogService, CreateChartManager createChartManager, IMediaService mediaService)
            :base(dataService, dialogService)
        {
            this.createChartManager = createChartManager;
            this.mediaService = mediaService;
            selectedItem = null;

            // Load reads dataService.SelectedProject and the chart's first line series cursor, so
            // both must exist before the constructor runs.
            Load();

            dataService.PropertyChanged += DataService_PropertyChanged;

            // A profile can be edited only if it belongs to the show selected in the data service
            // and no other edit is running.
            PositionEditCommand = new RelayCommand<Profile>(p => PositionEdit(p),
                p => p != null && SelectedShow == p.AssociatedShow && !DataService.InEdit);

            SpeedEditCommand = new RelayCommand<Profile>(p => SpeedEdit(p),
                p => p != null && SelectedShow == p.AssociatedShow && !DataService.InEdit);

            // Each ShowStartedMessage starts media playback through ShowStarted.
            Messenger.Default.Register<ShowStartedMessage>(this, m => { ShowStarted(); });

        }

        private void DataService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The show's start time is stored in seconds, for example 12500 becomes 12.5.
                // Playback is paused and then seeked, so the media waits at the new start point
                // instead of jumping while it plays.
                case nameof(IDataService.StartTime):
                    if (SelectedShow != null)
                    {
                        SelectedShow.StartTime = dataService.StartTime/1000.0;
                        mediaService.Pause();
                        mediaService.Seek(TimeSpan.FromSeconds(SelectedShow.StartTime));
                    }
                    break;
                case nameof(IDataService.Mode):
                    // Only the chart manager follows the data service's mode.
                    createChartManager.Mode = DataService.Mode;
                    break;
            }
         }
        
        public IDataService DataService => dataService;

		public Show SelectedShow => DataService.SelectedShow;
		public Profile SelectedProfile => DataService.SelectedProfile;

	    public string EditTypeHeading
	    {
	        get { return editTypeHeading; }
	        set{ Set(ref editTypeHeading, value);}
	    }

		public ObservableCollection<ShowTreeItem> ShowTreeItems
	    {
	        get { return sti; }
	        set
	        {
	            Set(ref sti, value);
	        }
	    }

	    public IModel SelectedItem
        {
            get { return selectedItem; }
            // The setter refreshes every command's can-execute state and IsSelectedProfile even
            // when the value is unchanged, so RefreshShow can use it to force a refresh.
            set
            {
                Set(ref selectedItem, value);
                AllRaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(IsSelectedProfile));
            }
        }

        public bool IsSelectedProfile => selectedItem is Profile;

        public RecordEditViewModel RecordEditViewModel
        {
            get { return recordEditViewModel; }
            private set
            {
                // Only clearing the property cleans up the old edit. Assigning a new edit over an
                // existing one does not call Cleanup here.
                if (value == null && recordEditViewModel != null)
                    recordEditViewModel.Cleanup();
                Set(ref recordEditViewModel, value);
            }
        }


        public RelayCommand<Profile> PositionEditCommand { get; set; }
        public RelayCommand<Profile> SpeedEditCommand { get; set; }

        /// <summary>
        /// Each command is created on its first access and then cached in its field.
        /// AllRaiseCanExecuteChanged reads these getters, so it creates any commands not yet built.
        /// </summary>
        public RelayCommand ShowsNewCommand => showsNewCommand ?? (showsNewCommand = new RelayCommand(() =>
        {
            dataService.ShowNew();
        }, () => true));

        public RelayCommand ShowsDeleteCommand =>
            showsDeleteCommand ?? (showsDeleteCommand = new RelayCommand(() =>
                    {
                        dataService.ShowDelete();
                    },
                    () => SelectedItem is Show));

        public RelayCommand ShowsImportCommand =>
            showImportCommand ?? (showImportCommand = new RelayCommand(ShowFixedIntervalImport, () => true));

        public RelayCommand AllShowsImportCommand =>
            allshowsImportCommand ?? (allshowsImportCommand = new RelayCommand(() =>
                    {
                        dataService.AllShowsImport();
                    },
                    () => true));

        public RelayCommand ProfileClearCommand => profileClearCommand ?? (profileClearCommand = 
            new RelayCommand(dataService.ProfileClear, 
                () => SelectedItem is Profile));

        public RelayCommand ProfileLoadCommand => profileLoadCommand ?? (profileLoadCommand = 
            new RelayCommand(ProfileLoad, 
                () => SelectedItem is Profile));

        public RelayCommand ProfileSaveCommand => profileSaveCommand ?? (profileSaveCommand = 
            new RelayCommand(ProfileSave, 
                () => SelectedItem is Profile));

        public RelayCommand ProfileFixedIntervalImportCommand => profileFixedIntervalImportCommand ?? (profileFixedIntervalImportCommand = 
            new RelayCommand(ProfileFixedIntervalImport, 
                () => SelectedItem is Profile));

        /// <summary>
        /// Run-to, start and stop need a selected show and at least one connected axis, as reported
        /// by MotorsConnected.
        /// </summary>
        public RelayCommand ShowRunToCommand => showRunToCommand ?? (showRunToCommand = 
            new RelayCommand(RunToPosition,
                () => SelectedItem is Show && MotorsConnected));

	    public RelayCommand StartShowCommand => startShowCommand ?? (startShowCommand = 
            new RelayCommand(StartShow, 
                () => SelectedItem is Show && MotorsConnected));

	    public RelayCommand StopShowCommand => stopShowCommand ?? (stopShowCommand = 
            new RelayCommand(StopShow, 
                () => SelectedItem is Show && MotorsConnected));

        public RelayCommand SetMediaLocationCommand => setMediaLocationCommand ?? (setMediaLocationCommand =
            new RelayCommand(SetMediaLocation,
                () => SelectedShow != null));

        public RelayCommand ClearMediaLocationCommand => clearMediaLocationCommand ?? (clearMediaLocationCommand = 
            new RelayCommand(ClearMediaLocation,
                () => SelectedShow != null));

	    public bool MotorsConnected
	    {
	        // Returns true if any profile of the data service's selected show has a connected
	        // axis. Returns false when no show is selected or the show has no profiles.
	        get
	        {
	            var show = dataService.SelectedShow;
	            if (show != null)
	                return (show.Profiles.FirstOrDefault(x => x.Axis.IsConnected)) != null;
	            return false;
	        }
	    }

        private void Load()
        {
            selectedProject = dataService.SelectedProject;
            selectedProject.Shows.CollectionChanged += Shows_CollectionChanged;
            // The mouse-up handler is attached only after a press on the cursor. Because of this,
            // the axes move only when a cursor drag ends, not on every click in the chart.
            createChartManager.CreateChart.Chart.ViewXY.LineSeriesCursors[0].MouseDown += LineCursor_MouseDown;

            sti = new ObservableCollection<ShowTreeItem>();
            foreach (var show in dataService.SelectedProject.Shows)
            {
                sti.Add(new ShowTreeItem(show, this));
            }
            // The first show is selected by default. An empty project leaves nothing selected.
            if(sti.Count > 0)
                sti[0].IsSelected = true;
        }

        private void LineCursor_MouseDown(object sender, MouseEventArgs e)
        {
            // Chart_MouseUp removes this subscription itself, so each cursor press leads to at
            // most one run-to-position.
            createChartManager.CreateChart.Chart.MouseUp += Chart_MouseUp;
        }

        /// <summary>
        /// Reverses Load. It detaches the cursor handler only while a chart still exists, unhooks
        /// the project's collection, and disposes and drops every tree item. It runs safely a
        /// second time because each part is guarded by a null check.
        /// </summary>
        private void UnLoad()
        {
            if (selectedProject != null)
            {
                if(createChartManager.CreateChart != null)
                    createChartManager.CreateChart.Chart.ViewXY.LineSeriesCursors[0].MouseDown -= LineCursor_MouseDown;
                selectedProject.Shows.CollectionChanged -= Shows_CollectionChanged;
                selectedProject = null;
            }
            if (sti != null)
            {
                foreach (var showTreeItem in sti)
                {
                    showTreeItem.Dispose();
                }
                sti.Clear();
                sti = null;
            }
        }

        protected override void SelectedProjectChanged()
        {
            UnLoad();
            Load();
            // With no shows, no tree item gets selected, so SelectedItem has to be cleared here or
            // it would keep pointing into the previous project.
            if (sti.Count == 0)
                SelectedItem = null;
            RaisePropertyChanged(nameof(ShowTreeItems));
            RaisePropertyChanged(nameof(SelectedShow));
        }

        protected override void SelectedShowChanged()
        {
            if (dataService.SelectedShow == null)
                return;

            // The method does nothing when the tree already has this show selected. This prevents
            // a selection loop between the tree and the data service.
            if (selectedItem is Show)
            {
                if (selectedItem.Id.Equals(dataService.SelectedShow.Id))
                    return;
            }

            var treeItem = sti.FirstOrDefault(x => x.Show.Id.Equals(dataService.SelectedShow.Id));
            if(treeItem != null && !treeItem.IsSelected)
                treeItem.IsSelected = true;

            // The start time is copied only on this path. The early returns above leave the show's
            // StartTime unchanged.
            SelectedShow.StartTime = dataService.StartTime/1000.0;

        }

        protected override void SelectedProfileChanged()
        {
            if (dataService.SelectedShow == null || dataService.SelectedProfile == null)
                return;

            if (selectedItem is Profile)
            {
                if (Equals(selectedItem.Id, dataService.SelectedProfile.Id))
                    return;
            }

            // The profile is found through its show's tree item. The method returns quietly if
            // that show item, or any of its profile items, does not exist yet.
            var treeItem = sti.FirstOrDefault(x => x.Show.Id.Equals(dataService.SelectedShow.Id));
            if (treeItem == null)
                return;
            if (treeItem.ProfileTreeItems == null || treeItem.ProfileTreeItems.Count == 0)
                return;
            var profileItem = treeItem.ProfileTreeItems.FirstOrDefault(x => x.Profile.Id.Equals(dataService.SelectedProfile.Id));
            if (profileItem != null && !profileItem.IsSelected)
                profileItem.IsSelected = true;
        }
        
        private void Shows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Shows added at the end are appended and the last one is selected. For example,
                // with three items and NewStartingIndex 3, the new show becomes item 3 and is
                // selected. Otherwise the new items are inserted in order from the index, and the
                // first inserted item is selected. For example, two shows at index 1 go to
                // positions 1 and 2, and position 1 is selected.
                case NotifyCollectionChangedAction.Add:
                    var index = e.NewStartingIndex;
                    if (index == sti.Count)
                    {
                        foreach (Show show in e.NewItems)
                        {
                            sti.Add(new ShowTreeItem(show, this));
                        }

                        if (sti.Count > 0)
                            sti[sti.Count - 1].IsSelected = true;
                    }
                    else
                    {
                        foreach (Show show in e.NewItems)
                        {
                            sti.Insert(index++, new ShowTreeItem(show, this));
                        }
                        sti[e.NewStartingIndex].IsSelected = true;
                    }
                    break;
                // For a removed show that was selected, the previous item takes the selection.
                // Removing a selected item at index 2 selects index 1, but removing one at index 0
                // gives -1 and selects nothing. Replace, Move and Reset actions are ignored.
                case NotifyCollectionChangedAction.Remove:
                    foreach (Show show in e.OldItems)
                    {
                        var indexToSelect = -1;
                        foreach (var si in sti.Where(x => x.Show.Id.Equals(show.Id)).ToList())
                        {
                            if (si.IsSelected)
                                indexToSelect = sti.IndexOf(si) - 1;
                            // The item is deselected before it is removed from the collection.
                            si.IsSelected = false;
                            sti.Remove(si);
                        }

                        if (sti.Count == 0)
                        {
                            SelectedItem = null;
                            // This break leaves the loop over removed shows, not the switch.
                            // SelectedItem is cleared because no tree item remains to change it.
                            break;
                        }

                        if (indexToSelect >= 0 && indexToSelect < sti.Count)
                            sti[indexToSelect].IsSelected = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Only these ten commands are refreshed. The run-to, start and stop commands are not
        /// listed here.
        /// </summary>
        private void AllRaiseCanExecuteChanged()
        {
            ShowsNewCommand.RaiseCanExecuteChanged();
            ShowsDeleteCommand.RaiseCanExecuteChanged();
            ProfileLoadCommand.RaiseCanExecuteChanged();
            ProfileSaveCommand.RaiseCanExecuteChanged();
            ProfileClearCommand.RaiseCanExecuteChanged();
            ProfileFixedIntervalImportCommand.RaiseCanExecuteChanged();
            PositionEditCommand.RaiseCanExecuteChanged();
            SpeedEditCommand.RaiseCanExecuteChanged();
            SetMediaLocationCommand.RaiseCanExecuteChanged();
            ClearMediaLocationCommand.RaiseCanExecuteChanged();
        }
        
        private void ProfileLoad()
        {
            // A blank path means the dialog was cancelled. The default folder is updated only when
            // ProfileLoad reports success.
            var filepath = dialogService.ShowOpenFileDialog(Utilities.GetProfileDefaultFilePath(), Resources.ProfileFileDialog_Ext_Filter);
            if (!string.IsNullOrWhiteSpace(filepath))
            {
                if (dataService.ProfileLoad(filepath))
                {
                    Utilities.SetProfileDefaultFilePath(Path.GetDirectoryName(filepath));
                }
            }
        }

        private void ProfileSave()
        {
            var profileDefaultFilePath = Utilities.GetProfileDefaultFilePath();
            var filepath = dialogService.ShowSaveFileDialog(profileDefaultFilePath, Resources.ProfileFileDialog_Ext_Filter);
            if (!string.IsNullOrWhiteSpace(filepath))
            {
                if (dataService.ProfileSave(filepath))
                {
                    Utilities.SetProfileDefaultFilePath(Path.GetDirectoryName(filepath));
                }
            }
        }

        private void ProfileFixedIntervalImport()
        {
            // Opens the file dialog with no initial folder and offers only CSV files.
            var filepath = dialogService.ShowOpenFileDialog("", "csv files | *.csv");
            if (!string.IsNullOrWhiteSpace(filepath))
            {
                dataService.ProfileFixedIntervalImport(filepath);
            }
        }

        private void ShowFixedIntervalImport()
        {
            var filepath = dialogService.ShowOpenFileDialog("", "csv files | *.csv");
            if (!string.IsNullOrWhiteSpace(filepath))
            {
                dataService.ShowImport(filepath);
            }
            // The view is refreshed even when the dialog was cancelled.
            RefreshShow();
        }

        private void RefreshShow()
        {
            // Setting the selection to null and then back to the same item makes Set see two real
            // changes. Bindings and command states are therefore notified again for the same item.
            var si = SelectedItem;
            SelectedItem = null;
            SelectedItem = si;
        }

        private void RunToPosition()
        {
            try
            {
                // The cursor's x value is scaled by 1000, rounded and clamped at 0. For example,
                // 2.3456 becomes 2346. StartTime is set even when no show is selected.
                var ticks = Convert.ToInt32(Math.Round(createChartManager.CreateChart.Chart.ViewXY.LineSeriesCursors[0].ValueAtXAxis*1000));
                if (ticks < 0)
                    ticks = 0;
                dataService.StartTime = ticks;

                if (SelectedShow == null)
                    return;
                foreach (var profile in SelectedShow.Profiles)
                {
                    // Each profile picks the sample at ticks divided by its interval. With an
                    // interval of 10 and 2346 ticks this is index 234. Profiles with fewer samples
                    // keep their current target.
                    var index = ticks/(int) profile.RecordedSample.Interval;
                    if(profile.RecordedSample.YValues.Count > index)
                        profile.Axis.TargetPosition = profile.RecordedSample.YValues[index];
                }

                // This branch chooses between moving every axis of the selected show and moving
                // only the selected profile's axis. The profile branch is reached through the
                // mouse-up path, because the command itself requires a Show.
                if (SelectedItem is Show)
                    ((Show)SelectedItem).ShowRunToPosition();
                else if (SelectedItem is Profile)
                    ((Profile)SelectedItem).Axis.AxisRunToPosition();
            }
            catch
            {
                // ignored
            }
        }

        private void Chart_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The handler unsubscribes itself first, so the next ordinary mouse-up does nothing
            // until the cursor is pressed again.
            createChartManager.CreateChart.Chart.MouseUp -=Chart_MouseUp;
            RunToPosition();
        }

        private void StartShow()
        {
            // Uses the same cursor-to-ticks rule as RunToPosition, but without the try/catch.
            var ticks = Convert.ToInt32(Math.Round(createChartManager.CreateChart.Chart.ViewXY.LineSeriesCursors[0].ValueAtXAxis * 1000));
            if (ticks < 0)
                ticks = 0;
            dataService.StartTime = ticks;

            if (SelectedItem is Show)
                ((Show) SelectedItem).StartShow(dataService.StartTime);
            // A selected profile is started by itself, with 0 as its second argument.
            if (SelectedItem is Profile)
                ((Profile)SelectedItem).Start(dataService.StartTime, 0);
        }

        private void StopShow()
        {
            // Only a selected show is stopped, and the media is paused with it. A selected profile
            // is left untouched.
            if (SelectedItem is Show)
            {
                ((Show)SelectedItem).StopShow();
                mediaService.Pause();
            }
        }

        private void PositionEdit(Profile profile)
        {
            // The last constructor argument is false here and true in SpeedEdit. That flag and the
            // heading are the only differences between the two.
            RecordEditViewModel = new RecordEditViewModel(profile, dataService, dialogService, createChartManager, false);
            StartEdit("Position");
        }

        private void SpeedEdit(Profile profile)
        {
            RecordEditViewModel = new RecordEditViewModel(profile, dataService, dialogService, createChartManager, true);
            StartEdit("Speed");
            
        }

        private bool StartEdit(string heading)
        {
            // If Initialize fails, the edit is discarded through the property setter, which cleans
            // it up, and an error dialog is shown. Callers ignore the returned value.
            if (!RecordEditViewModel.Initialize())
            {
                RecordEditViewModel = null;
                dialogService.MessageDialog(ErrorStrings.EditStartError, MessageKind.Error);
                return false;
            }
            EditTypeHeading = heading;
            AllRaiseCanExecuteChanged();
            return true;
        }

        private void SetMediaLocation()
        {
            if (SelectedShow == null)
                return;
            // Opens the dialog with no initial folder and no filter. Cancelling leaves the current
            // media location as it is.
            string filepath = dialogService.ShowOpenFileDialog("", "");
            if (!string.IsNullOrWhiteSpace(filepath))
            {
                SelectedShow.MediaLocation = filepath;
            }
        }

        private void ClearMediaLocation()
        {
            if (SelectedShow == null)
                return;
            // An empty string is what clears the location. The property is not set to null.
            SelectedShow.MediaLocation = "";
        }

        private void ShowStarted()
        {
            // In Record create mode the show runs without media playback.
            if (Equals(dataService.CreateMode, CreateModes.Record))
                return;
            mediaService.Play();
        }

        public override void Cleanup()
        {
            // UnLoad runs before the base cleanup. Any exception from either one is swallowed, so
            // Cleanup itself never throws.
            try
            {
                UnLoad();
                base.Cleanup();
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}

/*
 * Drives recording from the main window. Record creates a RecordViewModel and switches CreateMode
 * to Record; a RecordingCompleteMessage drops it, resets the chart manager and re-enables
 * recording. RecordEnabled allows recording only when an axis in the selected show is connected
 * and no recording is running; it is re-raised on connection changes and when a recording starts
 * or ends. One RecordSelections instance is passed to every new RecordViewModel and cleared when
 * the project changes.
 */
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;

using log4net;

using Microsoft.Win32;

using CyreNia.Services;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using MessageBox = System.Windows.MessageBox;

namespace CyreNia.ViewModel
{
    public sealed class MainViewModel : MyViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MainViewModel));
        private CreateChartManager createChartManager;
        private IConnectionService connectionService;
        private readonly IMediaService mediaService;

        private bool isRecording;
        private readonly RecordSelections recordSelections = new RecordSelections();
        private RecordEditViewModel recordEditViewModel;
        private RecordViewModel recordViewModel;
        private int tabIndex;


        public MainViewModel(IConnectionService connectionService, IDataService dataService, IDialogService dialogService
                                             ,CreateChartManager createChartManager, IMediaService mediaService)
            : base(dataService, dialogService)
        {
            if (connectionService == null || createChartManager == null)
                throw new ArgumentNullException("connectionService", "Connection Service or CreateChart Manger is null");

            this.connectionService = connectionService;
            this.createChartManager = createChartManager;

            this.mediaService = mediaService;

            this.isRecording = false;
            this.recordEditViewModel = null;
            this.recordViewModel = null;

            this.RecordCommand = new RelayCommand(Record, () => this.RecordEnabled);
            this.SendToRecordCommand = new RelayCommand(this.SendToRecord);

            Messenger.Default.Register<ConnectionsChangedMessage>(this, m =>
            {
                RaisePropertyChanged("RecordEnabled");
            });

            Messenger.Default.Register<RecordingCompleteMessage>(this, m =>
            {
                RecordComplete();
            });

            Messenger.Default.Register<RecordEditCompleteMessage>(this, m =>
            {
                RecordEditComplete();
            });
        }

        public RelayCommand RecordCommand { get; private set; }
        public RelayCommand SendToRecordCommand { get; private set; }

        public Model.Project Project
        {
            get { return dataService.SelectedProject; }
        }

        public CreateChartManager CreateChartManager
        {
            get { return this.createChartManager; }
        }

        public RecordEditViewModel RecordEditViewModel
        {
            get { return this.recordEditViewModel; }
            // Setting null calls Cleanup on the current instance before the change is raised.
            private set
            {
                if (value == null && this.recordEditViewModel != null)
                    this.recordEditViewModel.Cleanup();
                Set(ref this.recordEditViewModel, value);
            }
        }

        public bool IsRecording
        {
            get { return this.isRecording; }
            set { Set(ref this.isRecording, value); }
        }

        public RecordViewModel RecordViewModel
        {
            get { return this.recordViewModel; }
            private set { Set(ref this.recordViewModel, value); }
        }

        public bool RecordEnabled
        {
            // True only if some profile of the selected show has a connected axis and no recording
            // is running; with no show, or with no connected axis, it is false.
            get
            {
                if(dataService.SelectedShow != null)
                { 
                    var connected = dataService.SelectedShow.Profiles.FirstOrDefault(x => x.Axis.IsConnected);
                    if (connected != null)
                    { 
                        return !this.isRecording;
                    }
                }
                return false;

            }
        }

        public int TabIndex
        {
            get { return this.tabIndex; }
            set
            {
                Set(ref this.tabIndex, value);
                // The tab index is cast directly to Modes, so tabs 0 to 2 must match the enum's
                // values in order; tab 3 leaves Mode unchanged.
                if (this.tabIndex != 3)
                    dataService.Mode = (Modes) this.tabIndex;
            }
        }


        private void SendToRecord()
        {
            dataService.SelectedProfile.CopyImportToRecord();
        }

        private void Record()
        {
            // A second call while recording does nothing, so one RecordViewModel exists at a time.
            if (!this.isRecording)
            {
                this.IsRecording = true;
                this.RecordViewModel = new RecordViewModel(dataService, dialogService, this.createChartManager, this.mediaService, recordSelections);
                RaisePropertyChanged("RecordEnabled");
                // CreateMode becomes Record last; ApplicationViewModel's enable checks block
                // project and connection commands in that mode.
                dataService.CreateMode = CreateModes.Record;
            }
        }

        protected override void SelectedProjectChanged()
        {
            // Selections carry over from one recording to the next within a project; they are
            // reset only here.
            this.recordSelections.Clear();
        }

        private void RecordComplete()
        {
            this.IsRecording = false;
            // Clearing RecordViewModel also makes ApplicationViewModel.ConfirmClose stop treating
            // a take as pending.
            this.RecordViewModel = null;
            this.CreateChartManager.Reset();
            this.RaisePropertyChanged("RecordEnabled");
        }

        private void RecordEditComplete()
        {
            // Returns to plain create mode after record editing ends, then resets the chart
            // manager.
            dataService.Mode = Modes.Create;
            dataService.CreateMode = CreateModes.Create;

            this.recordEditViewModel = null;
            this.CreateChartManager.Reset();
        }

        private RelayCommand nextProfileCommand;
        public RelayCommand NextProfileCommand
        {
	        get {
                // Created on first access; enabled only when HasProfiles returns more than 1.
                return nextProfileCommand ?? (nextProfileCommand = new RelayCommand(dataService.ProfileNext,
                                                                                           () => dataService.HasProfiles() > 1));
            }
        }

        private RelayCommand prevProfileCommand;
        public RelayCommand PrevProfileCommand
        {
	        get {
                return prevProfileCommand ?? (prevProfileCommand = new RelayCommand(dataService.ProfilePrev,
                                                                                           () => dataService.HasProfiles() > 1));
            }
        }

        public override void Cleanup()
        {
            // Exceptions are swallowed, and one thrown by a child's Cleanup skips the remaining
            // calls, base.Cleanup included.
            try 
            { 
                if(recordEditViewModel != null)
                    recordEditViewModel.Cleanup();
                if(recordViewModel != null)
                    recordViewModel.Cleanup();
                base.Cleanup();
            }
            catch(Exception) { }
        }
    } /*class MainViewModel*/
}

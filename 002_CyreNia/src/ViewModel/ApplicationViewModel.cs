/*
 * Backs the application menu: creating, opening, saving and backing up projects, showing the
 * connections panel, connecting or disconnecting all axes at once, editing user settings and
 * confirming close. The constructor builds relay commands whose enable checks read the data
 * service's Mode, CreateMode and TestMode, and keeps most of them in a list so the selection hooks
 * can make the UI re-query them. Unsaved changes are found by comparing the memento stored in the
 * Caretaker singleton under the selected project's id with a fresh snapshot of the project. When
 * they differ, a save-changes dialog runs first. Every save path ends in ProjectSave, which falls
 * back to the Save As dialog when no file name is known.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;

using CommonServiceLocator;
using Microsoft.Win32;

using CyreNia.Services;

using MessageBox = System.Windows.MessageBox;
using log4net;
using CyreNia.Properties;
using CyreNia.Model;
using CoolMuscle.Communication;
using ElvaRo.WPF.Charting;
using System.Windows;

namespace CyreNia.ViewModel
{
    public class ApplicationViewModel : MyViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ApplicationViewModel));
        /// <summary>
        /// Only the mode-dependent commands are listed here; WeldetoCommand, AboutCommand and
        /// ProjectRecentCommand are not, so ResetCanEvaluate never re-queries them.
        /// </summary>
        private readonly List<RelayCommand> commands;
        private readonly IConnectionService connectionService;
        private string fileName;
        private bool showConnections;
        private string status;

        public ApplicationViewModel(IDataService dataService, IDialogService dialogService , IConnectionService connectionService)
            : base(dataService, dialogService)
        {
            string Deployment_Key = "YOUR_LIGHTNINGCHART_DEPLOYMENT_KEY";
            // This static call applies the key for the whole process, not just this view model,
            // and it runs before the argument check below.
            LightningChart.SetDeploymentKey(Deployment_Key);

            if (connectionService == null)
            {
                Log.Fatal("connectionService is null");
                throw new ArgumentNullException("connectionService", "Connection service is null");
            }

            this.connectionService = connectionService;

            // Any sender's ConnectionsChangedMessage makes bindings re-read ConnectAllAxes, so the
            // three-state toggle follows axis connections made elsewhere.
            Messenger.Default.Register<ConnectionsChangedMessage>(this, m =>
                                                                            RaisePropertyChanged("ConnectAllAxes"));

            this.fileName = string.Empty;
            this.showConnections = false;
            this.status = string.Empty;

            // If the lookup throws, the assignment never happens and JoystickInfo keeps whatever
            // value it already had.
            try { dataService.JoystickInfo = Utilities.FindJoystick(dataService); }
            catch(Exception) { }

            // Create commands
            this.WeldetoCommand = new RelayCommand(this.Weldeto);
            this.AboutCommand = new RelayCommand(this.dialogService.AboutDialog);

            // New and Open are blocked while CreateMode is Edit or Record or a test runs; the Save
            // variants below allow Edit and block only Record and a running test.
            this.ProjectNewCommand = new RelayCommand(this.ProjectNew,
                                                      () =>
                                                      !Equals(this.dataService.CreateMode, CreateModes.Edit) &&
                                                      !Equals(this.dataService.CreateMode, CreateModes.Record) &&
                                                      !Equals(this.dataService.TestMode, TestModes.Run));

            // Passing null makes ProjectOpen show the file dialog; the recent-file command below
            // passes a path, skips the dialog and has no enable check.
            this.ProjectOpenCommand = new RelayCommand(() => this.ProjectOpen(null),
                                                       () =>
                                                       !Equals(this.dataService.CreateMode, CreateModes.Edit) &&
                                                       !Equals(this.dataService.CreateMode, CreateModes.Record) &&
                                                       !Equals(this.dataService.TestMode, TestModes.Run));

            this.ProjectRecentCommand = new RelayCommand<string>(s => this.ProjectOpen(s));

            this.ProjectSaveCommand = new RelayCommand(() => this.ProjectSave(null),
                                                       () =>
                                                       !Equals(this.dataService.CreateMode, CreateModes.Record) &&
                                                       !Equals(this.dataService.TestMode, TestModes.Run));

            this.ProjectSaveAsCommand = new RelayCommand(() => this.ProjectSaveAs(),
                                                         () =>
                                                         !Equals(this.dataService.CreateMode, CreateModes.Record) &&
                                                         !Equals(this.dataService.TestMode, TestModes.Run));
            this.ProjectSaveBackupCommand = new RelayCommand(() => this.ProjectSaveBackup(null),
                                                             () =>
                                                             !Equals(this.dataService.CreateMode, CreateModes.Record) &&
                                                             !Equals(this.dataService.TestMode, TestModes.Run));
            this.ShowUserSettingsCommand = new RelayCommand(this.ShowUserSettings, 
                                                            () => !Equals(this.dataService.CreateMode, CreateModes.Record) &&
                                                                  !Equals(this.dataService.TestMode, TestModes.Run));
            // The connection commands block all of Test mode, not only a running test.
            this.ConnectionCommand = new RelayCommand(() => this.ToggleConnections(null),
                                                      () =>
                                                      !Equals(this.dataService.CreateMode, CreateModes.Record) &&
                                                      !Equals(this.dataService.Mode, Modes.Test));
            this.ConnectionRefreshCommand = new RelayCommand(() => this.connectionService.Refresh(),
                                                             () =>
                                                             !Equals(this.dataService.CreateMode, CreateModes.Record) &&
                                                             !Equals(this.dataService.Mode, Modes.Test));
            // Used for toggling enabled states of commands
            this.commands = new List<RelayCommand> { this.ProjectNewCommand,
                                                     this.ProjectOpenCommand,
                                                     this.ProjectSaveCommand,
                                                     this.ProjectSaveAsCommand,
                                                     this.ProjectSaveBackupCommand,
                                                     ShowUserSettingsCommand,
                                                     this.ConnectionCommand,
                                                     this.ConnectionRefreshCommand
                                                   };

            // A message arrives here non-null, so it only opens the panel; ConnectionCommand
            // passes null, which flips it.
            Messenger.Default.Register<ShowConnectionsMessage>(this, this.ToggleConnections);
        }

        public RelayCommand<string> ProjectRecentCommand { get; private set; }

        public RelayCommand WeldetoCommand { get; private set; }
        public RelayCommand AboutCommand { get; private set; }

        public RelayCommand ProjectNewCommand { get; private set; }
        public RelayCommand ProjectOpenCommand { get; private set; }
        public RelayCommand ProjectSaveCommand { get; private set; }
        public RelayCommand ProjectSaveAsCommand { get; private set; }
        public RelayCommand ProjectSaveBackupCommand { get; private set; }

        public RelayCommand ConnectionCommand { get; private set; }
        public RelayCommand ConnectionRefreshCommand { get; private set; }

        public RelayCommand ShowUserSettingsCommand { get; private set; }

        public bool ShowConnections
        {
            get { return this.showConnections; }
            set { Set(ref this.showConnections, value); }
        }

        public string FileName
        {
            get { return this.fileName; }
            set { Set(ref this.fileName, value); }
        }

        // Used for toggling the Projects.ConnectAll button in MenuView
        Model.Project Project
        {
            // Returns null when no project is selected; ConnectAllAxes checks for that.
            get { return dataService.SelectedProject; }
        }

        // These two properties are essentially used so that Projects.ConnectAll is a toggle button
        // It operates differently than normal bindings because it needs to "annotate" the values
        // the present in Project.Axes
        public bool? ConnectAllAxes
        {
            // Maps axis states to a three-state checkbox: with three axes and one connected the
            // result is null (indeterminate), all three gives true, and none or an empty axis list
            // gives false.
            get 
            {
                if (Project == null || (Project.Axes.Count == 0))
                {
                    return false;
                }

                // All axes are connected
                if (Project.Axes.All(x => x.IsConnected))
                {
                    return true;
                }
                // At least one of the axes is connected
                if (Project.Axes.Any(x => x.IsConnected))
                {
                    return null;
                }
                // None of the axes are connected
                return false;
            }

            set
            {
                // Every branch ends by raising PropertyChanged, so the binding re-reads the getter
                // and the control shows the real axis state, not just what the user clicked.
                Log.Info($"ConnectAllAxes set to {(!value.HasValue ? "null (some connected)" : value.ToString())}");
                if (!value.HasValue)
                {
                    // Handle a toggle to intermediate state by just going to off (false)
                    RaisePropertyChanged("ConnectAllAxes");
                    return;
                }
                
                if (value.Value)
                {
                    // ConnectAll awaits asynchronously, so this setter returns before connecting
                    // finishes and the notification at the end may show a partial state;
                    // ConnectAll raises the notification again after the await.
                    this.ConnectAll();
                }
                else
                {
                    connectionService.DisconnectAll();
                }
                
                RaisePropertyChanged("ConnectAllAxes");
            }
        }

        async private void ConnectAll()
        {
            await connectionService.ConnectAllWithProgressAsync();
            // This second notification brings the toggle up to date once every connection attempt
            // has completed.
            RaisePropertyChanged("ConnectAllAxes");
        }

        private void ResetCanEvaluate()
        {
            // RaiseCanExecuteChanged makes bound controls call each command's enable check again;
            // the three selection hooks below rely on this.
            foreach (RelayCommand c in this.commands)
                c.RaiseCanExecuteChanged();
        }

        protected override void SelectedProjectChanged()
        {
            this.ResetCanEvaluate();
        }

        protected override void SelectedProfileChanged()
        {
            this.ResetCanEvaluate();
        }

        protected override void SelectedAxisChanged()
        {
            this.ResetCanEvaluate();
        }

        /// <summary>
        /// Only prompts when a memento exists for the project and differs from a new snapshot;
        /// DontSave goes on, Save goes on only if saving succeeds, and any other result stops.
        /// </summary>
        void ProjectNew()
        {
            // Check to see if you need to save current version
            if ( 
                 Caretaker.Instance.HasKey(dataService.SelectedProject.Id) 
                   && !Equals(Caretaker.Instance.GetMemento(dataService.SelectedProject.Id), 
                                                            dataService.SelectedProject.CreateMemento())
                )
            {
                switch (this.dialogService.SaveChangesDialog(Localization.UIStrings.ConfirmationProjectNew))
                {
                    case SaveChangesResult.DontSave:
                        break;
                    case SaveChangesResult.Save:
                        if (!ProjectSave(null))
                        {
                                return;
                        }
                        break;
                    default:
                        return;
                }
            }


            this.dataService.ProjectNew();
            // Clearing FileName makes the next ProjectSave fall back to the Save As dialog.
            this.FileName = string.Empty;
        }

        /// <summary>
        /// Same save prompt as ProjectNew, then the file comes from the argument or, when null,
        /// from an open dialog.
        /// </summary>
        void ProjectOpen(string filename = null)
        {
            // Check to see if you need to save current version
            if (Caretaker.Instance.HasKey(dataService.SelectedProject.Id) &&
                !Caretaker.Instance.GetMemento(dataService.SelectedProject.Id).Equals(new ProjectMemento(dataService.SelectedProject)))
            {
                switch (this.dialogService.SaveChangesDialog(Localization.UIStrings.ConfirmationProjectOpen))
                {
                    case SaveChangesResult.DontSave:
                        break;
                    case SaveChangesResult.Save:
                        if (!ProjectSave(null))
                        {
                            return;
                        }
                        break;
                    default:
                        return;
                }
            }

            string result;
            if (filename == null)
            {
                // The dialog starts in the folder of the current file, or in the stored default
                // folder when no file is set.
                string dir = string.IsNullOrWhiteSpace(this.FileName) ? Utilities.GetProjectDefaultFilePath() : Path.GetDirectoryName(this.FileName);
                result = this.dialogService.ShowOpenFileDialog(dir, Resources.ProjectFileDialog_Ext_Filter);
            }
            else
            {
                result = filename;
            }
            // A blank result, such as a cancelled dialog, returns with nothing loaded.
            if (!string.IsNullOrWhiteSpace(result))
            {
                // If loading fails, FileName, the default folder and the recent list stay
                // unchanged.
                if (this.dataService.ProjectLoad(result))
                {
                    this.FileName = result;
                    Utilities.SetProjectDefaultFilePath(Path.GetDirectoryName(this.FileName));
                    this.dataService.AddRecentProject(this.FileName);
                }
            }
        }

        /// <summary>
        /// Picks the target path in order: the argument, then FileName, then the Save As dialog.
        /// Returns true only when the data service reports success.
        /// </summary>
        bool ProjectSave(string filename = null)
        {
            // Could't find a good save location
            if (string.IsNullOrWhiteSpace(filename) && string.IsNullOrWhiteSpace(this.FileName))
            {
                // ProjectSaveAs calls back in with a non-blank path, so this branch is taken at
                // most once per save.
                return ProjectSaveAs();
            }
            if (string.IsNullOrWhiteSpace(filename))
            {
                filename = this.FileName;
            }
            if (string.IsNullOrWhiteSpace(filename))
            {
                return false;
            }

            if (!this.dataService.ProjectSave(filename)) return false;

            // FileName, the default folder and the recent list are updated only after a successful
            // write.
            this.FileName = filename;
            Utilities.SetProjectDefaultFilePath(Path.GetDirectoryName(this.FileName));
            this.dataService.AddRecentProject(this.FileName);
            return true;
        }

        /// <summary>
        /// Resolves the path the same way as ProjectSave, but when no name is known it runs a
        /// normal Save As and writes no backup.
        /// </summary>
        void ProjectSaveBackup(string filename = null)
        {
            // Could't find a good save location
            if (string.IsNullOrWhiteSpace(filename) && string.IsNullOrWhiteSpace(this.FileName))
            {
                this.ProjectSaveAs();
                return;
            }
            if (string.IsNullOrWhiteSpace(filename))
            {
                filename = this.FileName;
            }
            if (string.IsNullOrWhiteSpace(filename))
            {
                return;
            }
            // The data service chooses the backup name and returns null on failure; on failure the
            // user sees no notice.
            string backupFilename = this.dataService.ProjectSaveBackup(filename);
            if (backupFilename != null)
            {
                // FileName stays the main project path, not the backup's, and the backup is not
                // added to the recent list.
                this.FileName = filename;
                Utilities.SetProjectDefaultFilePath(Path.GetDirectoryName(this.FileName));
                this.dialogService.Notify(string.Format(Localization.UIStrings.BackupSaved, Path.GetFileName(backupFilename)));
            }
        }

        bool ProjectSaveAs()
        {
            // Unlike open, the dialog gets the full current file path, not just its folder.
            string dir = string.IsNullOrWhiteSpace(this.FileName) ? Utilities.GetProjectDefaultFilePath() : this.FileName;
            string result = this.dialogService.ShowSaveFileDialog(dir, Resources.ProjectFileDialog_Ext_Filter);
            if (!string.IsNullOrWhiteSpace(result))
            {
                return this.ProjectSave(result);
            }
            return false;
        }




        private bool HasUnsavedChanges()
        {

            // With no selected project or no stored memento for its id, there is nothing to
            // compare, so this reports no changes.
            if (dataService.SelectedProject == null || !Caretaker.Instance.HasKey(dataService.SelectedProject.Id)) return false;
            var saveMementoEq = Caretaker.Instance.GetMemento(dataService.SelectedProject.Id).Equals(new ProjectMemento(dataService.SelectedProject));
            return !saveMementoEq;
        }

        /// <summary>
        /// Returns true when closing may go ahead.
        /// </summary>
        public bool ConfirmClose()
        {
            // The main view model's RecordViewModel is non-null only between the start and end of
            // a recording, so a take can only be pending while one exists.
            var rvm = ServiceLocator.Current.GetInstance<MainViewModel>().RecordViewModel;
            bool hasUnsavedTake = rvm != null && rvm.HasUnsavedTake;
            if (!hasUnsavedTake && !HasUnsavedChanges())
            {
                return true;
            }


            // A pending take decides which message is shown, even when the project also has
            // changes.
            string message = hasUnsavedTake ? Localization.UIStrings.ConfirmationRecordingClose : Localization.UIStrings.ConfirmationProjectClose;
            switch (this.dialogService.SaveChangesDialog(message))
            {
                case SaveChangesResult.Save:
                    if (hasUnsavedTake)
                        rvm.KeepTake();
                    // A failed or cancelled save returns false, so the window stays open.
                    return ProjectSave(null);
                case SaveChangesResult.DontSave:
                    return true;
                default:
                    return false;
            }
        }

        void ToggleConnections(ShowConnectionsMessage msg = null)
        {
            if (msg != null)
            {
                if (!this.ShowConnections)
                {
                    this.ShowConnections = true;
                }
            }
            else
                this.ShowConnections = !this.ShowConnections;
        }

        void Weldeto()
        {
            Process.Start("http://www.weldeto.example");
        }

        public void ShowUserSettings()
        {
            bool? result = this.dialogService.ShowUserSettings();
            // Only a true result (the dialog was accepted) applies the changes; false or null does
            // nothing.
            if (result.HasValue && result.Value)
            {
                // Colors may have changed so update TestProfileViewModels colors 
                TestViewModel tvm = ServiceLocator.Current.GetInstance<TestViewModel>();
                if (tvm != null)
                {
                    if (tvm.Profiles != null)
                    {
                        foreach (TestProfileViewModel tpvm in tvm.Profiles)
                        {
                            // Updating is set around each profile's colour update, and the flag is
                            // cleared again after each profile.
                            tvm.ChartManager.Updating = true;
                            tpvm.UpdateColors();
                            tvm.ChartManager.Updating = false;
                        }
                    }
                }

                try
                {
                    // As in the constructor, an exception leaves the earlier JoystickInfo in
                    // place.
                    dataService.JoystickInfo = Utilities.FindJoystick(dataService);
                }
                catch (Exception) { }
            }
        }

        public override void Cleanup()
        {
            // Releases the joystick and disconnects the static UDP listener; unlike MainViewModel,
            // this override does not call base.Cleanup.
            this.dataService.Joystick.ReleaseJoystick();
            UDPListener.Disconnect();
        }
    } /*Class ApplicationViewModel*/
}

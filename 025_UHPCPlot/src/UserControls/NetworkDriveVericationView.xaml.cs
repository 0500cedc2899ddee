/*
 * Checks on a background thread whether the drive holding a file path is ready, while a dialog
 * shows this view, and closes that dialog when the check ends or the user cancels. The constructor
 * wires up and starts the worker at once, so the dialog reference must be passed in before any
 * work runs. DoWork writes isConnected, and RunWorkerCompleted logs any exception and closes the
 * dialog. The caller reads IsConnected once the dialog has closed. Unloading the view cancels,
 * unhooks and disposes the worker.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using UHPC_Plot.Services;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Interaction logic for NetworkDriveVericationView.xaml
    /// </summary>
    public partial class NetworkDriveVericationView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Dialog that hosts this view; it is closed both when the check completes and when Cancel
        /// is clicked.
        /// </summary>
        private ModernDialog? refDialog;

        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler? handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Bound text shown while the check runs; the setter raises PropertyChanged even when the
        /// value is unchanged.
        /// </summary>
        private string progressLabel = "Checking drive connection...";
        public string ProgressLabel
        {
            get => progressLabel;
            private set
            {
                if (progressLabel != value)
                {
                    progressLabel = value;
                }
                OnPropertyChanged(nameof(ProgressLabel));
            }
        }

        private string filePath;
        public BackgroundWorker backgroundWorker = new();


        /// <summary>
        /// Starts false and is set to true only by DoWork. It is written on the worker thread and
        /// read after the dialog closes.
        /// </summary>
        private bool isConnected;
        public bool IsConnected => isConnected;

        public NetworkDriveVericationView(string filePath, ModernDialog dlg)
        {
            InitializeComponent();
            // The view is its own DataContext, so XAML bindings resolve against ProgressLabel and
            // IsConnected.
            this.DataContext = this;

            this.filePath = filePath;
            this.refDialog = dlg;

            // Background Worker
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.DoWork += CheckDriveConnection_DoWork;
            backgroundWorker.RunWorkerCompleted += CheckDriveConnection_RunWorkerCompleted;
            // The check starts during construction, before the view is loaded or shown.
            backgroundWorker.RunWorkerAsync();

            this.Unloaded += NetworkDriveVerificationView_Unloaded;   
        }

        private void NetworkDriveVerificationView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clean up background worker first
            CleanupBackgroundWorker();

            this.Unloaded -= NetworkDriveVerificationView_Unloaded;
        }

        private void CleanupBackgroundWorker()
        {
            if (backgroundWorker != null)
            {
                // Cancel if still running
                if (backgroundWorker.IsBusy)
                {
                    backgroundWorker.CancelAsync();
                }

                // Unsubscribe from events
                backgroundWorker.DoWork -= CheckDriveConnection_DoWork;
                backgroundWorker.RunWorkerCompleted -= CheckDriveConnection_RunWorkerCompleted;

                // Dispose
                backgroundWorker.Dispose();
                // Clearing the field makes the null check above skip a second cleanup.
                backgroundWorker = null;
            }
        }

        private void CheckDriveConnection_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            // Check if was cancelled
            if (e.Cancelled)
            {
                // A cancelled run always reports the drive as not connected.
                isConnected = false;
            }

            // Exceptions thrown in DoWork arrive here as e.Error instead of escaping the worker
            // thread. They are logged, and isConnected keeps whatever value it already had.
            if (e.Error is not null)
            {
                Exception? error = e.Error;

                LogService.WriteToErrorLog(
                className: GetType().ToString(),
                functionName: "CheckDriveConnection_RunWorkerCompleted",
                message: $"Exception occured while validating drive. Message: {error.Message}",
                stackTrace: error.StackTrace
                );
            }

            // The dialog closes whatever the outcome, so the caller's modal wait always ends.
            refDialog.Close();
        }

        private void CheckDriveConnection_DoWork(object? sender, DoWorkEventArgs e)
        {
            // An empty path has nothing to verify, so it counts as connected.
            if (string.IsNullOrEmpty(filePath))
            {
                isConnected = true;
                return;
            }

            // For example, "C:\data\x.csv" gives the root "C:\". If the constructor throws, the
            // exception surfaces as e.Error in RunWorkerCompleted.
            DriveInfo dInfo = new(Path.GetPathRoot(filePath));

            // A drive that is not ready leaves isConnected at false.
            if (dInfo.IsReady)
            {
                isConnected = true;
            }
        }

        private void btoCancel_Click(object sender, EventArgs e)
        {
            backgroundWorker.CancelAsync();
            // Marks the result as failed and closes the dialog right away, without waiting for the
            // worker to finish.
            isConnected = false;
            refDialog.Close();
        }
    }
}

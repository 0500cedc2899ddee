using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using CommonServiceLocator;
using CyreNia.Properties;
using CyreNia.Services;
using CyreNia.View;
using CyreNia.ViewModel;

namespace CyreNia
{
    /// <summary>
    /// Interaction logic for ApplicationWindow.xaml
    /// </summary>
    public partial class ApplicationWindow : Window
    {
        // Presentation-only mirror of the video popout: true shows the media in
        // a detached window, false puts it back in the docked pane.
        private readonly IMediaService mediaService;
        /// <summary>
        /// Non-null only while the detached window is open; it is cleared in VideoPopout_Closed.
        /// </summary>
        private VideoPopoutWindow videoPopout;

        // Placement remembered across popout/dock cycles within the session (only
        // meaningful on a multi-monitor rig). Bounds are in DIPs.
        private Rect? videoPopoutBounds;
        private WindowState videoPopoutState = WindowState.Normal;

        public ApplicationWindow()
        {
            InitializeComponent();

            mediaService = ServiceLocator.Current.GetInstance<IMediaService>();
            mediaService.PropertyChanged += MediaService_PropertyChanged;

            // Show the dialog service's messages in the MaterialDesign snackbar.
            DialogService dialogService = ServiceLocator.Current.GetInstance<IDialogService>() as DialogService;
            if (dialogService != null)
            {
                MessageSnackbar.MessageQueue = dialogService.MessageQueue;
            }

            // The save/discard check runs first; unsubscribing and closing the popout happen only
            // once closing is confirmed.
            Closing += (s, e) =>
                        {
                            ApplicationViewModel model = this.DataContext as ApplicationViewModel;
                            if (model != null && model.ConfirmClose() == false)
                            {
                                //window shouldnt be closed
                                e.Cancel = true;
                                return;
                            }

                            mediaService.PropertyChanged -= MediaService_PropertyChanged;
                            CloseVideoPopout();
                            ViewModelLocator.Cleanup();
                        };

            //get command line args for a project file argument
            var args = System.Environment.GetCommandLineArgs();
            if (args.Length > 0)
            {
                foreach (var arg in args)
                {
                    // The executable path itself is also in the argument list; it is skipped
                    // because its extension differs.
                    System.IO.FileInfo fi = new System.IO.FileInfo(arg);

                    //check if valid project file
                    if (fi.Exists && object.Equals(fi.Extension, Properties.Resources.Application_Ext))
                    {
                        Services.IDataService ds = ServiceLocator.Current.GetInstance<Services.IDataService>();
                        ds.ProjectLoad(fi.FullName);
                        var imodel = this.DataContext as ApplicationViewModel;
                        if (imodel != null)
                        {
                            imodel.FileName = fi.FullName;
                        }
                        // Only the first matching project file is loaded; later arguments are
                        // ignored.
                        return;
                    }

                }
            }

        }

        /// <summary>
        /// Opens or closes the detached preview window as requested through the media service.
        /// </summary>
        private void MediaService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsPoppedOut")
            {
                return;
            }

            if (mediaService.IsPoppedOut)
            {
                // Guards against a second window when the flag is raised again while one is
                // already open.
                if (videoPopout != null)
                {
                    return;
                }

                // Owned by this window, so it stays above it and is closed together with it.
                videoPopout = new VideoPopoutWindow { Owner = this };
                RestoreVideoPopoutPlacement(videoPopout);
                videoPopout.Closing += VideoPopout_Closing;
                videoPopout.Closed += VideoPopout_Closed;
                videoPopout.Show();
            }
            else
            {
                CloseVideoPopout();
            }
        }

        private void VideoPopout_Closing(object sender, CancelEventArgs e)
        {
            // Remember where the window was so reopening a popout can restore it. Unless
            // the window is in its normal state, RestoreBounds holds its normal placement.
            Rect bounds = videoPopout.WindowState == WindowState.Normal
                ? new Rect(videoPopout.Left, videoPopout.Top, videoPopout.ActualWidth, videoPopout.ActualHeight)
                : videoPopout.RestoreBounds;
            // Empty bounds are not stored, so a previous good placement is kept.
            if (!bounds.IsEmpty)
            {
                videoPopoutBounds = bounds;
            }

            // A minimized window is remembered as Normal so it never reopens minimized.
            videoPopoutState = videoPopout.WindowState == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
        }

        /// <summary>
        /// Places a new popout window at the last remembered position, provided that
        /// position is still on a visible screen — a monitor may have been disconnected
        /// since, in which case the window centres on this window as usual.
        /// </summary>
        private void RestoreVideoPopoutPlacement(Window popout)
        {
            if (!videoPopoutBounds.HasValue)
            {
                return;
            }

            Rect bounds = videoPopoutBounds.Value;
            Rect usableArea = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
                SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
            // If the saved rectangle is wholly off the current virtual screen, the default startup
            // location is kept.
            if (!usableArea.IntersectsWith(bounds))
            {
                return;
            }

            popout.WindowStartupLocation = WindowStartupLocation.Manual;
            popout.Left = bounds.Left;
            popout.Top = bounds.Top;
            popout.Width = bounds.Width;
            popout.Height = bounds.Height;
            popout.WindowState = videoPopoutState;
        }

        private void VideoPopout_Closed(object sender, EventArgs e)
        {
            // Handlers are removed before the field is cleared so this window no longer references
            // the closed popout.
            videoPopout.Closing -= VideoPopout_Closing;
            videoPopout.Closed -= VideoPopout_Closed;
            videoPopout = null;

            // Keep the model flag in step when the window is closed by its own title-bar
            // button rather than through the Pop out / Dock commands.
            mediaService.IsPoppedOut = false;
        }

        private void CloseVideoPopout()
        {
            if (videoPopout != null)
            {
                // Close raises Closed, which clears the field and resets the media flag.
                videoPopout.Close();
            }
        }

    }
}

/*
 * Shows a bottom-hole view of pumped fluid: discharge and concentration records for two selected
 * channels are read from a database and drawn as colored horizontal bars stacked along the Y axis
 * by cumulative discharge. The constructor reads command-line arguments, and Window_Loaded then
 * loads the configuration, license and settings, picks the job and channels, reads the well
 * volumes and calls BHCStart. BHCStart runs a background loop that polls the database and adds
 * each record on the UI dispatcher. While the chart follows live data, the visible Y range is
 * moved so that the value at its lower edge is the one now at the bottom hole; that value can also
 * be written back to a generated table. The fields ldData, dbList with selectedDbIndex and
 * selectedJobIndex, wellParameters and the parametersChanged flag are shared by the window, the
 * reading thread, the dialogs and the named-pipe handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.WPF.Charting.SeriesXY;
using System.ComponentModel;
using System.Windows.Threading;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using dmslib;
using WindowResizeBar;
using System.IO;
using System.Globalization;
using dct;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using print;
using System.Threading;
using System.Reflection;
using OldWellParameters = dmslib.WellParameters.OldWellParameters;

namespace BottomHole
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Points to this window; the constructor sets it before InitializeComponent so other code
        /// can reach the running instance.
        /// </summary>
        public static MainWindow Instance = null;

        /// <summary>
        /// Filled from command-line arguments and passed on to the channel selection dialog in
        /// ChooseChannels.
        /// </summary>
        public string primaryServer = "";
        public string secondaryServer = "";
        /// <summary>
        /// Set only when the argument names an existing file; if it stays empty, Window_Loaded
        /// closes the window straight away.
        /// </summary>
        private string dmsConfigFilepath = "";

        /// <summary>
        /// When set, Window_Loaded restores the saved LDData from this file instead of opening the
        /// channel dialog, and the window reports its progress over the pipe.
        /// </summary>
        private string currentSettingsFilepath = "";

        /// <summary>
        /// Ticks once a second so that timer1_Timer can persist the window geometry whenever it
        /// changes.
        /// </summary>
        private DispatcherTimer timer1 = new DispatcherTimer();

        /// <summary>
        /// Replaced by a fresh instance in Window_Loaded before the language from the configuration
        /// is applied.
        /// </summary>
        public LngDictionary dictionary = new LngDictionary(Application.Current.Resources);
        public MyStyles myStyles = new MyStyles(Application.Current.Resources);

        /// <summary>
        /// Distinct server addresses collected from CONNECTEDSERVER arguments through
        /// AddToserverIpList; handed to the channel selection dialog.
        /// </summary>
        private List<string> serverIpList = new List<string>();

        /// <summary>
        /// Expected as two parts separated by ';', the server IP first and the job identifier
        /// second, as Window_Loaded splits it; cleared when the job is not found.
        /// </summary>
        private string selectedJob = "";

        public MainData mainData = new MainData();
        private string licensePath = "";
        /// <summary>
        /// One entry per database server, each holding its job list, and each job its units and
        /// channels; filled by DB reads and by the channel dialog.
        /// </summary>
        private List<DatabaseType> dbList = new List<DatabaseType>();
        /// <summary>
        /// -1 means no selection; most methods index
        /// dbList[selectedDbIndex].jobList[selectedJobIndex] directly, so both must be valid before
        /// the reading thread starts.
        /// </summary>
        private int selectedDbIndex = -1;
        private int selectedJobIndex = -1;

        /// <summary>
        /// Index of the discharge value in every data line read for visibleChannels, which holds
        /// channels[0] first.
        /// </summary>
        const int DISCHARGE = 0;
        /// <summary>
        /// Index of the concentration value, which comes from channels[1].
        /// </summary>
        const int CONCENTRATION = 1;

        /// <summary>
        /// Window_Loaded only supports Constants.BHC; any other view mode closes the window.
        /// </summary>
        private string viewMode = Constants.BHC;

        /// <summary>
        /// Volumes as stored for the job, in their own units; read or written through DB and edited
        /// in EnterWellParameters.
        /// </summary>
        OldWellParameters wellParametersOrigin;
        /// <summary>
        /// The same volumes converted by RefreshLabels into ldData.bottomHoleSettings.VolumeUnit;
        /// only SurfaceVolume and WellboreVolume are used for plotting and labels.
        /// </summary>
        OldWellParameters wellParameters;

        UnitConverter unitConverter = null;

        /// <summary>
        /// During replay each read cycle takes replaySpeed / 10 records, so the default 30 gives 3
        /// records per cycle of about 100 ms.
        /// </summary>
        private int replaySpeed = 30;
        /// <summary>
        /// Toggled by the Replay window's Start and Pause buttons; while false in replay mode the
        /// reading thread waits.
        /// </summary>
        private bool replayStart = false;
        /// <summary>
        /// True while the Replay window is open; it also stops AddPointToDatabase from writing.
        /// </summary>
        private bool replayEnabled = false;

        /// <summary>
        /// Written by the reading thread: element 0 gets -(surface + wellbore volume) and element 1
        /// the latest discharge.
        /// </summary>
        private double[] AxisYBoundaries = new double[2] { 0, 0 };

        /// <summary>
        /// Setting it makes the inner reading loop in BHCStart break, so the outer loop rebuilds
        /// its names and tables and reads again from the first record; it starts true and the outer
        /// loop clears it.
        /// </summary>
        private bool parametersChanged = true;

        /// <summary>
        /// Chosen in the channel dialog and passed to every data read, so reads can use modified
        /// data instead of the raw values.
        /// </summary>
        private bool useModifiedData = false;

        /// <summary>
        /// Persisted window state: channels, geometry, frame style, theme, title and bottom-hole
        /// settings; SaveSettings serializes it, and NewJob rewrites its channels while locked.
        /// </summary>
        LDData ldData = null;

        /// <summary>
        /// Point timestamps are stored in SeriesPoint.Tag with this format in invariant culture and
        /// parsed back with the same format, so both sides must stay identical.
        /// </summary>
        const string dateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fff";

        /// <summary>
        /// Set when the license check fails; BHCStart then blocks reading 60 seconds after
        /// demoModeStartDateTime.
        /// </summary>
        private bool demoMode = false;
        private DateTime demoModeStartDateTime = DateTime.Now;

        /// <summary>
        /// When this picture path is given, data creation is locked; when it and the settings file
        /// are both given, closing the window renders the window into it.
        /// </summary>
        public string jobReportDestinationPictureFile = "";
        /// <summary>
        /// When set, SaveSettings writes here instead of the temp folder, and
        /// RemoveTemporarySaveFile does nothing.
        /// </summary>
        public string jobReportDestinationSettingsFile = "";

        /// <summary>
        /// When true, the reading thread creates the generated table and writes bottom-hole values;
        /// it is true only for the primary server role and is cleared when creation is locked or
        /// the job has stopped.
        /// </summary>
        public bool createNewChannels = false;

        /// <summary>
        /// Ends both loops of the reading thread; Window_Closing sets it on the paths that dispose
        /// the chart.
        /// </summary>
        private bool programClosed = false;

        /// <summary>
        /// Set by a command-line flag, by the client role, by a job-report picture path or by demo
        /// mode; blocks CreateTableInDatabase in BHCStart and makes ChooseChannels clear
        /// createNewChannels.
        /// </summary>
        private bool lockCreatingData = false;

        /// <summary>
        /// Hides the menu and disables resizing and the close button in Window_Loaded.
        /// </summary>
        private bool limitedAccess = false;
        /// <summary>
        /// Set by the force-close pipe message so that Window_Closing skips its checks.
        /// </summary>
        private bool forceCloseWindow = false;

        /// <summary>
        /// Replaced in Window_Loaded with the name Serialization.GetFilename gives for the view
        /// mode; GetLSFilename returns it for the temp settings file.
        /// </summary>
        string settingsFilename = "xxx";

        /// <summary>
        /// When set, the reading thread closes the window as soon as it has caught up with the
        /// highest record id.
        /// </summary>
        private bool quickJobReport = false;

        /// <summary>
        /// Rounding digits for every displayed value, taken from the main export options.
        /// </summary>
        private int nrOfImportantDigits = 2;

        /// <summary>
        /// Filled by Checker.Access; its warning flags and expiry date drive the license label.
        /// </summary>
        Checker.Statuses licStatus = new Checker.Statuses();
        
        /// <summary>
        /// Each argument is matched by prefix in an else-if chain, so only the first matching
        /// prefix is used for an argument. A value arg after prefix P is the rest of the string
        /// after P; arguments that are only the prefix are ignored, and file paths are kept only
        /// when the file exists. The flag arguments near the end need no value, and any text after
        /// their prefix is accepted.
        /// </summary>
        public MainWindow()
        {
            if (Environment.GetCommandLineArgs().Length != 0)
            {
                foreach (string arg in Environment.GetCommandLineArgs())
                {
                    if (arg.StartsWith(Constants.DMSCONFIG))
                    {
                        if (arg.Length > Constants.DMSCONFIG.Length)
                        {
                            // Remove(0, prefix length) drops the prefix and keeps the value that
                            // follows it.
                            string tmp = arg.Remove(0, Constants.DMSCONFIG.Length);
                            if (File.Exists(tmp))
                            {
                                dmsConfigFilepath = tmp;
                            }
                        }
                    }
                    else if (arg.StartsWith(Constants.PRIMARYSERVER))
                    {
                        if (arg.Length > Constants.PRIMARYSERVER.Length)
                        {
                            try
                            {
                                string tmp = arg.Remove(0, Constants.PRIMARYSERVER.Length);
                                primaryServer = tmp;
                            }
                            catch { }
                        }
                    }
                    else if (arg.StartsWith(Constants.SECONDARYSERVER))
                    {
                        if (arg.Length > Constants.SECONDARYSERVER.Length)
                        {
                            try
                            {
                                string tmp = arg.Remove(0, Constants.SECONDARYSERVER.Length);
                                secondaryServer = tmp;
                            }
                            catch { }
                        }
                    }
                    else if (arg.StartsWith(Constants.DESTINATION_PICTUREFILE))
                    {
                        if (arg.Length > Constants.DESTINATION_PICTUREFILE.Length)
                        {
                            string tmp = arg.Remove(0, Constants.DESTINATION_PICTUREFILE.Length);
                            jobReportDestinationPictureFile = tmp;
                        }
                    }
                    else if (arg.StartsWith(Constants.DESTINATION_SETTINGSFILE))
                    {
                        if (arg.Length > Constants.DESTINATION_SETTINGSFILE.Length)
                        {
                            string tmp = arg.Remove(0, Constants.DESTINATION_SETTINGSFILE.Length);
                            jobReportDestinationSettingsFile = tmp;
                        }
                    }
                    else if (arg.StartsWith(Constants.CURRENTSETTINGS))
                    {
                        if (arg.Length > Constants.CURRENTSETTINGS.Length)
                        {
                            string tmp = arg.Remove(0, Constants.CURRENTSETTINGS.Length);
                            if (File.Exists(tmp))
                            {
                                currentSettingsFilepath = tmp;
                            }
                        }
                    }
                    else if (arg.StartsWith(Constants.CONNECTEDSERVER))
                    {
                        if (arg.Length > Constants.CONNECTEDSERVER.Length)
                        {
                            string tmp = arg.Remove(0, Constants.CONNECTEDSERVER.Length);
                            // Duplicates are dropped by AddToserverIpList.
                            AddToserverIpList(tmp);
                        }
                    }
                    else if (arg.StartsWith(Constants.SELECTEDJOB))
                    {
                        if (arg.Length > Constants.SELECTEDJOB.Length)
                        {
                            // Kept unparsed; Window_Loaded splits it at ';' and ignores it unless
                            // exactly two parts come out.
                            selectedJob = arg.Remove(0, Constants.SELECTEDJOB.Length);
                        }
                    }
                    else if (arg.StartsWith(Constants.VIEWMODE))
                    {
                        if (arg.Length > Constants.VIEWMODE.Length)
                        {
                            string tmp = arg.Remove(0, Constants.VIEWMODE.Length);
                            viewMode = tmp;
                        }
                    }
                    else if (arg.StartsWith(Constants.LOCKCREATINGDATA))
                    {
                        // StartsWith means the flag is recognised even if more text follows it.
                        lockCreatingData = true;
                    }
                    else if (arg.StartsWith(Constants.LIMITEDACCESS))
                    {
                        limitedAccess = true;
                    }
                    else if (arg.StartsWith(Constants.AP_QUICK_JOBREPORT))
                    {
                        quickJobReport = true;
                    }
                }
            }

            // Instance is assigned before InitializeComponent, so it already points to this window
            // while XAML events run.
            Instance = this;
            InitializeComponent();
        }

        /// <summary>
        /// The order matters: the configuration must load before mainData is used; then the
        /// settings, theme, license, icon, timer, pipe listener, role, digits, channel choice or
        /// restore, and well parameters follow, and reading starts only at the end. Any missing
        /// piece (configuration, view mode, channels, job or channel check) closes the window
        /// before BHCStart runs.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (limitedAccess)
            {
                // Limited access removes the menu and stops the user from resizing or closing
                // through the custom controls.
                cmMenu.IsEnabled = false;
                cmMenu.Visibility = Visibility.Collapsed;

                ucResizeBar.IsEnabled = false;
                ucCloseButton.IsEnabled = false;
            }

            dictionary = new dct.LngDictionary(Application.Current.Resources);
            string executablePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            if (File.Exists(dmsConfigFilepath))
            {
                dmslib.SaveLoadMainData save = new dmslib.SaveLoadMainData();
                mainData = save.Load(dmsConfigFilepath);
                // The license file is found under mainDirectoryPath/configFolder/licenseFilename
                // from the loaded configuration.
                this.licensePath = Path.Combine(mainData.mainDirectoryPath, mainData.configFolder, mainData.licenseFilename);
            
                // Swaps the language resources into the application before any text is translated
                // below.
                Application.Current.Resources = dictionary.SetLanguage(mainData.language);
                // A client role never creates data tables.
                if (mainData.roleInSystem == dmslib.RoleInSystem.Client) lockCreatingData = true;

                dmslib.MyLog.Write(mainData, "Program start");

                // The temp settings filename depends on the view mode, so settings are saved per
                // view.
                settingsFilename = dmslib.Serialization.GetFilename(mainData, viewMode);            
            }
            else
            {
                Close();
                return;
            }

            if (!string.IsNullOrEmpty(currentSettingsFilepath))
            {
                // Restores the saved state; without a settings file a new LDData gets the defaults
                // from LoadDefaultSettings.
                ldData = dmslib.Serialization.DeserializeObject<dmslib.LDData>(currentSettingsFilepath);
            }
            else
            {
                ldData = new LDData();
                ldData.bottomHoleSettings = LoadDefaultSettings();
            }

            // A job-report run only renders a picture, so it never creates data.
            if (!string.IsNullOrEmpty(jobReportDestinationPictureFile)) lockCreatingData = true;
            // Copying the flag into bottomHoleSettings makes it persist with the saved settings.
            if (lockCreatingData) ldData.bottomHoleSettings.lockCreatingData = true;

            // Applies the theme and saves the settings at once, which needs settingsFilename to
            // have been set above.
            UpdateWindow();

            string imageFile = "";
            if (viewMode == Constants.BHC)
            {
                // Checks the license for the bottom-hole option; on failure the window runs in
                // demo mode instead of closing.
                bool ok = Checker.Access(mainData, licensePath, Checker.Options.BottomHole, out licStatus);

                if (ok)
                {
                    // warning2 shows the expiry date in red and warning1 alone in orange; with
                    // neither flag the banner is hidden.
                    if (licStatus.warning1 || licStatus.warning2)
                    {
                        if (licStatus.warning2) lblDemo.Foreground = Brushes.Red;
                        else lblDemo.Foreground = Brushes.Orange;
                        lblDemo.Content = dictionary.Translate("LicenseExpirationDate") + ": " + licStatus.expDate.ToShortDateString();
                        gdDemo.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        gdDemo.Visibility = Visibility.Collapsed;
                    }
                    lblDemoModeTimeout.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Demo mode shows a red banner, locks data creation and shows the 60-second
                    // countdown label.
                    lblDemo.Foreground = Brushes.Red;
                    lblDemo.Content = dictionary.Translate("DemoMode");
                    gdDemo.Visibility = Visibility.Visible;
                    demoMode = true;
                    lockCreatingData = true;
                    lblDemoModeTimeout.Visibility = Visibility.Visible;
                }
                // The icon is read from the images folder next to the executable.
                imageFile = Path.Combine(executablePath, "images", "bhIcon.png");

                Title = dictionary.Translate("WindowTitleWellboreView");
                tcMain.SelectedIndex = 0;

                cmPrint.Visibility = Visibility.Visible;
                cmExport.Visibility = Visibility.Visible;
                cmChannels.Visibility = Visibility.Visible;
                cmWellParameters.Visibility = Visibility.Visible;
                cmReplay.Visibility = Visibility.Visible;
                cmColorsAndRange.Visibility = Visibility.Visible;
            }
            else
            {
                Close();
                return;
            }

            if (!string.IsNullOrEmpty(imageFile))
            {
                // ImageSourceConverter turns the file path into an ImageSource for the window
                // icon.
                ImageSourceConverter isc = new ImageSourceConverter();
                Icon = (ImageSource)isc.ConvertFromString(imageFile);
            }
            
            // The tick handler compares the window geometry with ldData every second and saves
            // only on a change.
            timer1.Tick += new EventHandler(timer1_Timer);
            timer1.Interval = TimeSpan.FromSeconds(1);
            timer1.Start();
            
            ChangeWindowStyle();
            // The pipe is named after this process id, so a sender that knows the id can address
            // this window; one server instance is allowed.
            NamedPipe_StartListen(System.Diagnostics.Process.GetCurrentProcess().Id.ToString(), 1);

            UpdateTitle();


            // Only a primary server writes new bottom-hole channels; later steps can still clear
            // the flag.
            if (mainData.roleInSystem != RoleInSystem.PrimaryServer) createNewChannels = false;
            else
            {
                createNewChannels = true;

            }

            DataExportOptionsType options = new DataExportOptionsType(this.mainData, DataExportOptionsType.SettingsType.Main);
            nrOfImportantDigits = options.DigitsPrograms;

            if (viewMode == Constants.BHC)
            {
                if (string.IsNullOrEmpty(currentSettingsFilepath))
                {

                    // With a preselected job, a one-entry dbList for its IP is built and the job
                    // is looked up by identifier so that the dialog opens with it selected.
                    if (!string.IsNullOrEmpty(selectedJob))
                    {
                        string ip = "";
                        string identifier = "";
                        char[] del = ";".ToArray();
                        // For "a;b", strings becomes ["a","b"], giving ip "a" and identifier "b";
                        // any other count of parts skips the lookup.
                        string[] strings = selectedJob.Split(del);
                        if (strings.Length == 2)
                        {
                            ip = strings[0];
                            identifier = strings[1];


                            string connectionString = DB.CreateConnectionString(ip, mainData.SQLServerName, mainData.SQLAdminName, mainData.SQLAdminPassword);
                            DatabaseType dbType = new DatabaseType
                            {
                                ip = ip,
                                port = mainData.SQLServerName,
                            };
                            dbList.Add(dbType);

                            DB db = new DB(connectionString, mainData);
                            selectedDbIndex = 0;
                            dbList[selectedDbIndex].jobList = db.ReadJobList();
                            selectedJobIndex = -1;

                            if (dbList[selectedDbIndex].jobList.Count > 0) selectedJobIndex = dbList[selectedDbIndex].jobList.FindIndex(x => x.identifier == identifier);

                            // When the job is not on that server, both indexes and selectedJob are
                            // cleared so the dialog starts with no selection.
                            if (selectedJobIndex == -1)
                            {
                                selectedDbIndex = -1;
                                selectedJob = "";
                            }
                        }
                    }

                    // Cancelling the channel dialog closes the window.
                    if (!ChooseChannels())
                    {
                        Close();
                        return;
                    }
                    // A new setup always shows the colors and range dialog once.
                    ColorsAndRangeSettings();
                }
                else
                {
                    string ip = selectedJob.Split(new char[] { ';' })[0];
                    string connectionString = DB.CreateConnectionString(ip, mainData.SQLServerName, mainData.SQLAdminName, mainData.SQLAdminPassword);
                    // Reads the same settings file again before the channel check, which may
                    // change the list.
                    ldData = dmslib.Serialization.DeserializeObject<dmslib.LDData>(currentSettingsFilepath);
                    DB db = new DB(connectionString, mainData);

                    //Check channels and server configurations
                    if (!db.CheckAndModifyChannelList(this, ldData.channelList, selectedJob, mainData, dictionary, true,
                        ref dbList, ref selectedDbIndex, ref selectedJobIndex))
                    {
                        Close();
                        return;
                    }
                    
                    unitConverter = new UnitConverter(connectionString, mainData.SQLDatabaseName, "UnitConverter");
                    // Restores the saved window position and size.
                    LoadWindowParameters();
                    if (selectedDbIndex != -1 && selectedJobIndex != -1)
                    {
                        // A stopJob other than DateTime.MinValue means the job has ended, so no
                        // new data is written for it.
                        if (dbList[selectedDbIndex].jobList[selectedJobIndex].stopJob != DateTime.MinValue) createNewChannels = false;
                    }
                }
                ldData.WindowTitle = Title;
                SetBarColorsAndRange();
                // Reads the well volumes for the job, asking the user when none are stored, and
                // converts them to the display unit.
                GetAndCalculateWellParameters();
                if (wellParameters == null) Close();
                if (ldData.channelList.Count == 0)
                {
                    Close();
                    return;
                }

                // The reading thread indexes the job list with both indexes, so it must not start
                // without a selected job.
                if (selectedDbIndex == -1 || selectedJobIndex == -1)
                {
                    Close();
                    return;
                }

                // Passes ldData.channelList itself, so later changes to those channel objects, as
                // NewJob makes, are seen by the thread.
                BHCStart(ldData.channelList);


                if (!string.IsNullOrEmpty(currentSettingsFilepath))
                {
                    System.Diagnostics.Process currentprocess = System.Diagnostics.Process.GetCurrentProcess();
                    // Reports over the pipe named DMS that the restored window has loaded, tagged
                    // with this process id.
                    NamedPipe_SendToDMS(Constants.NP_BHC_LOADED + currentprocess.Id.ToString());
                }
            }
            
        }

        /// <summary>
        /// Registers the log and message handlers before Listen so no message is missed.
        /// </summary>
        private void NamedPipe_StartListen(string namedPipe, int maxNumberOfServerInstances)
        {
            NamedPipes namedPipes = new NamedPipes();
            namedPipes.logMessage += new NamedPipes.LogMessage(NamedPipe_logMessage);
            namedPipes.PipeMessage += new NamedPipes.NamedPipeMessage(NamedPipe_PipeMessage);

            namedPipes.Listen(namedPipe, maxNumberOfServerInstances);
        }
        /// <summary>
        /// Handles three messages: a plain close, which still goes through the confirmation in
        /// Window_Closing; a forced close; and a job identifier that moves the window to a new job
        /// unless it is "Error".
        /// </summary>
        private void NamedPipe_PipeMessage(string message)
        {
            if (message == Constants.NP_CLOSEWINDOW)
            {
                // Close must run on the UI thread, so it is marshalled through the dispatcher.
                this.Dispatcher.Invoke(() =>
                {
                    Close();
                });
            }
            else if (message == Constants.NP_FORCE_CLOSEWINDOW)
            {
                this.Dispatcher.Invoke(() =>
                {
                    // Set before Close so Window_Closing only removes the temp file and asks
                    // nothing.
                    forceCloseWindow = true;
                    Close();
                });
            }
            else if (message.StartsWith(Constants.NP_JOBIDENTIFIER))
            {
                if (message.Length > Constants.NP_JOBIDENTIFIER.Length)
                {
                    string tmp = message.Remove(0, Constants.NP_JOBIDENTIFIER.Length);
                    if (tmp != "Error")
                    {
                        NewJob(tmp);
                    }
                }
            }
        }
        /// <summary>
        /// Moves a running view to a new job. This only happens while the current job has not
        /// stopped and channels exist. On success it updates selectedJobIndex, rewrites each
        /// channel's identifier and job name, copies the current well volumes to the new job and
        /// sets parametersChanged so the reading thread rebuilds its table names. On failure the
        /// previous job list is put back.
        /// </summary>
        private void NewJob(string identifier)
        {
            if (selectedDbIndex == -1 || selectedJobIndex == -1) return;
            if (dbList[selectedDbIndex].jobList[selectedJobIndex].stopJob != DateTime.MinValue) return;
            if (ldData.channelList == null) return;
            if (ldData.channelList.Count == 0) return;

            string connectionString = DB.GetConnectionString(ldData.channelList[0].serverIp, mainData);
            DB db = new DB(connectionString, mainData);

            // ReloadDbWithNewJob replaces the job list in dbList, so the old reference is kept to
            // restore it on failure.
            var oldJobList = dbList[selectedDbIndex].jobList;
            if (ReloadDbWithNewJob(ldData, identifier, dbList, selectedDbIndex, out int newJobIndex))
            {
                selectedJobIndex = newJobIndex;
                // The channel rewrite is done under a lock on ldData.
                lock (ldData)
                {
                    foreach (ChannelViewType channel in ldData.channelList)
                    {
                        channel.identifier = identifier;
                        channel.jobName = dbList[selectedDbIndex].jobList[selectedJobIndex].name;
                    }
                }
                // The new job starts with the same surface and wellbore volumes as the current
                // one.
                db.WriteWellParameters(dbList[selectedDbIndex].jobList[selectedJobIndex].identifier, wellParametersOrigin);
                parametersChanged = true;
            }
            else dbList[selectedDbIndex].jobList = oldJobList;
        }
        /// <summary>
        /// Reads the job list from the first channel's server, finds the job by identifier and
        /// loads its units and each unit's channels, marking every channel that matches an ldData
        /// channel by name and unit connection. It returns true only when the count of matches
        /// equals the count of ldData channels, so with 3 channels and 3 matches it succeeds. A
        /// missing job, a null unit list or a null channel list gives false.
        /// </summary>
        private bool ReloadDbWithNewJob(LDData lddata, string identifier, List<DatabaseType> dbList, int selectedDbIndex, out int selectedJobIndex)
        {
            string connStr = DB.GetConnectionString(ldData.channelList[0].serverIp, mainData);
            DB db = new DB(connStr, mainData);
            dbList[selectedDbIndex].jobList = db.ReadJobList();
            selectedJobIndex = -1;

            if (dbList[selectedDbIndex].jobList.Count > 0) selectedJobIndex = dbList[selectedDbIndex].jobList.FindIndex(x => x.identifier == identifier);

            int nr = 0;
            if (selectedJobIndex != -1)
            {
                dbList[selectedDbIndex].jobList[selectedJobIndex].unitList = db.ReadUnitList(identifier, dictionary);
                if (dbList[selectedDbIndex].jobList[selectedJobIndex].unitList != null)
                {
                    foreach (UnitType unit in dbList[selectedDbIndex].jobList[selectedJobIndex].unitList)
                    {
                        unit.channelList = db.ReadChannelList(identifier, unit.connection, dictionary);
                        if (unit.channelList != null)
                        {
                            foreach (ChannelViewType ch in lddata.channelList)
                            {
                                int index2 = unit.channelList.FindIndex(x => x.name == ch.channelName && unit.connection == ch.unitConnection);
                                if (index2 != -1)
                                {
                                    unit.channelList[index2].isSelected = true;
                                    nr++;
                                }
                            }
                        }
                        else return false;
                    }
                    if (lddata.channelList.Count != nr) return false;
                    else return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pipe log messages are received and discarded.
        /// </summary>
        private void NamedPipe_logMessage(string message)
        {

        }
        /// <summary>
        /// Each send uses a new NamedPipes instance and the pipe named DMS.
        /// </summary>
        private void NamedPipe_SendToDMS(string message)
        {
            NamedPipes namedPipes = new NamedPipes();
            namedPipes.logMessage += new NamedPipes.LogMessage(NamedPipe_logMessage);

            namedPipes.Send(message, "DMS", 1000);
        }

        /// <summary>
        /// After a resize the bottom and surface values are computed again from the visible Y
        /// range, but only when at least one series has points; the loop stops at the last series
        /// that has any.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (viewMode == Constants.BHC)
            {
                if (lcuWell.ViewXY.PointLineSeries.Count == 0) return;
                for (int k = lcuWell.ViewXY.PointLineSeries.Count - 1; k >= 0; k--)
                {
                    if (lcuWell.ViewXY.PointLineSeries[k].PointCount > 0)
                    {
                        RefreshBHCValue();
                        SolveSurfaceConcentrationAndDateTimeAndDischarge();
                        return;
                    }
                }
            }
        }

        //note: Window_Closing is not called when Windows logout
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (forceCloseWindow)
            {
                RemoveTemporarySaveFile();
                return;
            }
            if (!string.IsNullOrEmpty(jobReportDestinationSettingsFile) && !string.IsNullOrEmpty(jobReportDestinationPictureFile))
            {
                JobReportSave();
                if (lcuWell != null)
                {
                    lcuWell.Dispose();
                }
                programClosed = true;
            }
            else
            {
                bool ok = false;
                // Scans all running processes for the server process name; nothing else in this
                // branch runs unless one is found.
                var processlist = System.Diagnostics.Process.GetProcesses();
                foreach (var theprocess in processlist)
                {
                    if (theprocess.ProcessName == Globals.serverProcessName)
                    {
                        ok = true;
                        break;
                    }
                }

                if (ok)
                {
                    if (createNewChannels && ldData.channelList.Count >= 2)
                    {
                        // A unitConnection of "-" on either of the first two channels skips the
                        // confirmation question.
                        if (ldData.channelList[0].unitConnection != "-" && ldData.channelList[1].unitConnection != "-")
                        {
                            // Answering no sets e.Cancel, which keeps the window open.
                            if (!MyMessageBox.ShowWindow(this, dictionary.Translate("AreYouSureYouWantCloseProgram?"), dictionary.Translate("WindowTitleWellboreView"))) e.Cancel = true;
                        }
                    }
                    else
                    {
                        if (lcuWell != null)
                        {
                            lcuWell.Dispose();
                        }

                        programClosed = true;
                    }
                }
            }
            // Reached on every path except the forced close, which already returned after removing
            // the file.
            RemoveTemporarySaveFile();
        }
        /// <summary>
        /// Renders the whole window at 96 dpi into a bitmap sized from gdMainWindow's actual size,
        /// truncated to whole pixels, and exports it to the job-report picture path.
        /// </summary>
        private void JobReportSave()
        {
            double dpi = 96d;
            double d2 = 96d;

            RenderTargetBitmap rtbs = new RenderTargetBitmap((int)gdMainWindow.ActualWidth, (int)gdMainWindow.ActualHeight, dpi, d2, PixelFormats.Pbgra32);
            rtbs.Render(this);

            print.ExportDialog.ExportBitmapToFile(rtbs, jobReportDestinationPictureFile);
        }
        /// <summary>
        /// Only the temp-folder copy is deleted; a job-report settings file is kept. The read-only
        /// attribute that SaveSettings sets must be cleared first for File.Delete to work.
        /// </summary>
        private void RemoveTemporarySaveFile()
        {
            if (string.IsNullOrEmpty(jobReportDestinationSettingsFile))
            {
                if (!string.IsNullOrEmpty(mainData.mainDirectoryPath) && !string.IsNullOrEmpty(mainData.LSTempFolder))
                {
                    string filename = Path.Combine(mainData.mainDirectoryPath, mainData.LSTempFolder, GetLSFilename());
                    if (File.Exists(filename))
                    {
                        File.SetAttributes(filename, FileAttributes.Normal);
                        File.Delete(filename);
                    }
                }
            }
        }
        /// <summary>
        /// Writes ldData either to the temp folder or to the job-report settings file. The temp
        /// copy is made writable, overwritten and then marked read-only again; the job-report copy
        /// is left writable.
        /// </summary>
        private void SaveSettings()
        {
            if (string.IsNullOrEmpty(jobReportDestinationSettingsFile))
            {
                if (!string.IsNullOrEmpty(mainData.mainDirectoryPath) && !string.IsNullOrEmpty(mainData.LSTempFolder))
                {
                    
                    string fileName = Path.Combine(mainData.mainDirectoryPath, mainData.LSTempFolder, GetLSFilename());
                    //Delete read only attribute if file exists
                    if (File.Exists(fileName)) File.SetAttributes(fileName, FileAttributes.Normal);
                    Serialization.SerializeObject(fileName, ldData);
                    //Set file read only
                    File.SetAttributes(fileName, FileAttributes.ReadOnly);
                }
            }
            else
            {
                //Delete read only attribute if file exists
                if (File.Exists(jobReportDestinationSettingsFile)) File.SetAttributes(jobReportDestinationSettingsFile, FileAttributes.Normal);                
                Serialization.SerializeObject(jobReportDestinationSettingsFile, ldData);
            }
        }
        private string GetLSFilename()
        {
            return settingsFilename;
        }

        /// <summary>
        /// Saving only when one of the four geometry values differs from ldData keeps idle ticks
        /// from writing the file.
        /// </summary>
        private void timer1_Timer(object sender, EventArgs e)
        {
            if (ldData != null)
            {
                if (ldData.WindowHeight != ResizeWindow.GetWindowCoordinates(this).Height ||
                    ldData.WindowWidth != ResizeWindow.GetWindowCoordinates(this).Width ||
                    ldData.WindowX != ResizeWindow.GetWindowCoordinates(this).Left ||
                    ldData.WindowY != ResizeWindow.GetWindowCoordinates(this).Top)
                {
                    SaveWindowParameters(ldData);
                    SaveSettings();
                }
            }
        }

        /// <summary>
        /// Shows or hides the custom title label according to ldData.showTitle.
        /// </summary>
        public void UpdateTitle()
        {
            lblTitle.Content = ldData.WindowTitle;
            if (ldData.showTitle)
            {
                lblTitle.Visibility = Visibility.Visible;
            }
            else
            {
                lblTitle.Visibility = Visibility.Collapsed;
            }
            
        }
        /// <summary>
        /// Applies the color theme resources and the matching chart colors, then saves the
        /// settings.
        /// </summary>
        public void UpdateWindow()
        {
            myStyles.SetResource(ldData.colorTheme);
            
            if (viewMode == Constants.BHC)
            {
                UpdateChart();
                SaveSettings();
            }
        }
        private void LoadWindowParameters()
        {
            if (ldData != null)
            {
                ucResizeBar.LoadWindowParameters(this, ldData.WindowX, ldData.WindowY, ldData.WindowWidth, ldData.WindowHeight);
            }
        }
        /// <summary>
        /// Copies the position and size from the resize bar into the given LDData; the file is
        /// written separately by SaveSettings.
        /// </summary>
        private void SaveWindowParameters(LDData ldData)
        {
            if (ldData != null)
            {
                ucResizeBar.GetWindowParameters(this, out double windowX, out double windowY, out double windowWidth, out double windowHeight);
                ldData.WindowHeight = windowHeight;
                ldData.WindowWidth = windowWidth;
                ldData.WindowX = windowX;
                ldData.WindowY = windowY;
            }
        }
        /// <summary>
        /// A linear scan with case-sensitive string equality; an address already in the list is not
        /// added again.
        /// </summary>
        private void AddToserverIpList(string ip)
        {
            try
            {
                bool ok = false;
                foreach (string name in serverIpList)
                {
                    if (ip == name) ok = true;
                }
                if (!ok)
                {
                    serverIpList.Add(ip);
                }
            }
            catch (Exception e)
            {
                dmslib.MyLog.Write(mainData, "VW.AddToServerIpList: " + e.Message);
            }
        }

        /// <summary>
        /// Frame style codes: 0 standard, 1 frame, 2 none; ChangeWindowStyle treats any other value
        /// as standard.
        /// </summary>
        private void cmWindowFrame_Standard_Click(object sender, RoutedEventArgs e)
        {
            if (ldData == null) return;
            ldData.WindowFrameStyle = 0;
            ChangeWindowStyle();
        }
        private void cmWindowFrame_Frame_Click(object sender, RoutedEventArgs e)
        {
            if (ldData == null) return;
            ldData.WindowFrameStyle = 1;
            ChangeWindowStyle();
        }
        private void cmWindowFrame_None_Click(object sender, RoutedEventArgs e)
        {
            if (ldData == null) return;
            ldData.WindowFrameStyle = 2;
            ChangeWindowStyle();
        }
        private void cmSettingsAll_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets the live ldData object.
            Settings settings = new Settings(ldData, dictionary);
            settings.Owner = this;
            settings.ShowDialog();
        }
        /// <summary>
        /// Styles 1 and 2 show the custom close button; the standard style hides it. The chosen
        /// style is saved straight away.
        /// </summary>
        public void ChangeWindowStyle()
        {
            if (ldData == null) return;
            if (this.ldData.WindowFrameStyle == 1)
            {
                ucResizeBar.ChangeWindowsFrameStyle(this, ResizeBar.WindowFrameStyle.Frame);
                ucCloseButton.Visibility = Visibility.Visible;
                ucCloseButton.ShowCloseButton();
                ucCloseButton.HideCloseButton(true);
            }
            else if (this.ldData.WindowFrameStyle == 2)
            {
                ucResizeBar.ChangeWindowsFrameStyle(this, ResizeBar.WindowFrameStyle.None);
                ucCloseButton.Visibility = Visibility.Visible;
                ucCloseButton.ShowCloseButton();
                ucCloseButton.HideCloseButton(true);
            }
            else
            {
                ucResizeBar.ChangeWindowsFrameStyle(this, ResizeBar.WindowFrameStyle.Standard);
                ucCloseButton.Visibility = Visibility.Collapsed;
                ucCloseButton.HideCloseButton(false);
            }
            
            SaveSettings();
        }

        /// <summary>
        /// Defaults used when no settings file is given: volume unit "m" followed by the
        /// superscript-three character, five gradient colors from dark blue through blue, lime and
        /// yellow to red, and a color range of 0 to 1500.
        /// </summary>
        private BottomHoleSettings LoadDefaultSettings()
        {
            BottomHoleSettings settings = new BottomHoleSettings();
            settings.VolumeUnit = "m" + "\u00B3";
            settings.barBolors = new SerializedColor[] {
                (SerializedColor)System.Windows.Media.Color.FromArgb(255, 0, 0, 75),
                (SerializedColor)Colors.Blue,
                (SerializedColor)Colors.Lime,
                (SerializedColor)Colors.Yellow,
                (SerializedColor)Colors.Red
            };
            settings.Minimum = 0;
            settings.Maximum = 1500;
            return settings;
        }

        /// <summary>
        /// Theme 0 gets white Y-axis labels and grid; every other theme gets black.
        /// </summary>
        private void UpdateChart()
        {
            if (ldData.colorTheme != 0)
            {
                lcuWell.ViewXY.YAxes[0].LabelsColor = Colors.Black;
                lcuWell.ViewXY.YAxes[0].MajorGrid.Color = Colors.Black;
            }
            else
            {
                lcuWell.ViewXY.YAxes[0].LabelsColor = Colors.White;
                lcuWell.ViewXY.YAxes[0].MajorGrid.Color = Colors.White;
            }
        }



        

        /// <summary>
        /// Starts one background thread with two loops. The outer loop runs once per parameter
        /// change: it builds the output channel names, may create the generated table, sets the
        /// labels and resets the read position. The inner loop reads batches of records on the UI
        /// dispatcher and adds them to the chart until parametersChanged or programClosed ends it.
        /// </summary>
        private void BHCStart(List<ChannelViewType> channels)
        {
            if (channels.Count == 0) return;

            if (demoMode) MessageBox.Show(dictionary.Translate("InDemoModeProgramReadsDataOnlyOneMinute!"), dictionary.Translate("Warning"));
            // The 60-second demo window is counted from here, and the label starts at 60.
            demoModeStartDateTime = DateTime.Now;
            lblDemoModeTimeout.Content = "(" + 60.ToString() + ")";

            Thread th = new Thread(delegate ()
            {
                while (!programClosed)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Title = ldData.WindowTitle + " - " + channels[0].jobName;
                    }));


                    // Cleared at the start of each pass so the inner loop does not break at once
                    // on the change that caused this pass.
                    if (parametersChanged) parametersChanged = false;

                    int numberOfRecordsToRead = 100;
                    // lastId -1 makes the first read start at the beginning of the data.
                    int lastId = -1;
                    int theHighestId = 0;

                    string serverIp = "";
                        // All reads in this pass use the first channel's server.
                        serverIp = channels[0].serverIp;
                    
                    DB db = new DB(DB.GetConnectionString(serverIp, this.mainData), this.mainData);

                    // The generated unit "WV" and the job identifier of channels[1] give the name
                    // of the data table that receives bottom-hole values.
                    string unitId = "WV";
                    string unitNameUser = dictionary.Translate("WellboreView");                    
                    string wellboreViewTableName = DB.GetDataTableName(channels[1].identifier, unitId);

                    string channelString = "";
                    List<ChannelListType> actualChannelNames = new List<ChannelListType>();
                    List<ChannelViewType> channelListForSavingDataInDb = new List<ChannelViewType>();

                    // One output channel is built for each input channel, named with the
                    // translated prefix and the user name. The first two take their unit from the
                    // database channel they come from, or the channel's own unit when that is not
                    // found, and get A0 and A1 set to 1 and B0 and B1 set to 0. The remaining
                    // channels are copied as they are.
                    for (int i = 0; i < channels.Count; i++)
                    {
                        if (i < 2)
                        {
                           ChannelType channelInDbList = FindChannelOriginInDbList(channels[i]);
                           string unitOrigin = channelInDbList != null ? channelInDbList.unitOrigin : channels[i].channelUnitName;

                           ChannelListType channel = new ChannelListType
                           {
                               name = dictionary.Translate("BottomHole_Prefix") + " " + GetChannelNameUser(channels, i),
                               unit = unitOrigin,

                           };
                            
                            actualChannelNames.Add(channel);

                            channelListForSavingDataInDb.Add(new ChannelViewType()
                            {
                                serverIp = channels[i].serverIp,
                                serverPort = channels[i].serverPort,
                                jobName = channels[i].jobName,
                                identifier = channels[i].identifier,
                                unitConnection = channels[i].unitConnection,
                                unitName = channels[i].unitName,
                                unitNameUser = channels[i].unitNameUser,
                                channelName = channels[i].channelName,
                                channelNameUser = channels[i].channelNameUser,
                                channelUnitName = unitOrigin,
                                channelUnitNameUser = unitOrigin,
                                A0 = 1,
                                B0 = 0,
                                A1 = 1,
                                B1 = 0,
                            });
                        }
                        else
                        {
                            ChannelListType channel = new ChannelListType
                            {
                                name = dictionary.Translate("BottomHole_Prefix") + " " + GetChannelNameUser(channels, i),
                                unit = channels[i].channelUnitName,

                            };
                            actualChannelNames.Add(channel);
                            channelListForSavingDataInDb.Add(channels[i]);
                        }
                        // A channel with the same name in any unit of the job supplies translated
                        // user names with the prefix; when two inputs share a user name, the unit
                        // connection is added as a suffix.
                        foreach (UnitType unit in dbList[selectedDbIndex].jobList[selectedJobIndex].unitList)
                        {
                            int index2 = unit.channelList.FindIndex(x => x.name == channels[i].channelName);
                            if (index2 != -1)
                            {
                                ChannelType channel = unit.channelList[index2];
                                actualChannelNames.Last().nameUser = dictionary.AddPrefixToTranslations(channel.channelTranslations, dictionary.Translate("BottomHole_Prefix") + " ");

                                if (CheckIfChannelNameIsMoreThanOne(channels, i)) actualChannelNames.Last().nameUser =
                                             dictionary.AddSuffixToTranslations(actualChannelNames.Last().nameUser, " " + channels[i].unitConnection);

                            }
                        }
                    }
                    List<String> actualChannelNamesString = new List<string>();
                    foreach (ChannelListType channel in actualChannelNames)
                    {
                        actualChannelNamesString.Add(channel.name);
                    }
                    // The DB builds the column string used for every later write from the plain
                    // output names.
                    channelString = db.PrepareChannelNamesString(actualChannelNamesString, true);
                    

                    // Table creation is tried on each pass while allowed; a false result does not
                    // stop reading.
                    if (createNewChannels && !lockCreatingData)
                    {
                        if (CreateTableInDatabase(channels[0].identifier, actualChannelNames, unitId, unitNameUser))
                        {

                        }
                    }


                    if (!string.IsNullOrEmpty(currentSettingsFilepath))
                    {
                        // Reports over the pipe that the table step is done, but only for windows
                        // restored from a settings file.
                        NamedPipe_SendToDMS(Constants.NP_BHC_TABLE_CREATED);
                    }


                    Dispatcher.Invoke(new Action(() =>
                    {
                        tbSurfaceChannelName.Text = channels[1].channelNameUser;
                        tbBHChannelName.Text = dictionary.Translate("BottomHole_Prefix") + " " + GetChannelNameUser(ldData.channelList, 1);

                        lblDischargeTotalUnit.Content = "[ " + dictionary.ExcludeTranslation(channels[0].channelUnitNameUser, channels[0].channelUnitName) + " ]";
                        lblBHDischargeTotalUnit.Content = "[ " + dictionary.ExcludeTranslation(channels[0].channelUnitNameUser, channels[0].channelUnitName) + " ]";
                        lblSurfaceChannelUnit.Content = "[ " + dictionary.ExcludeTranslation(channels[1].channelUnitNameUser, channels[1].channelUnitName) + " ]";
                        lblBHChannelUnit.Content = "[ " + dictionary.ExcludeTranslation(channels[1].channelUnitNameUser, channels[1].channelUnitName) + " ]";
                        
                        // Until data arrives, the Y axis spans from minus the wellbore volume up
                        // to zero.
                        lcuWell.ViewXY.YAxes[0].SetRange(wellParameters.WellboreVolume * -1, 0);
                        srWellView.Minimum = 0;
                    }));

                    // For example, with surface 10 and wellbore 40, element 0 becomes -50.
                    AxisYBoundaries[0] = -1 * (wellParameters.SurfaceVolume + wellParameters.WellboreVolume);
                    AxisYBoundaries[1] = 0;

                    // Only the first two channels are read from the database, which fixes data[0]
                    // as discharge and data[1] as concentration.
                    List<ChannelViewType> visibleChannels = new List<ChannelViewType>();
                    visibleChannels.Add(channels[0]);
                    visibleChannels.Add(channels[1]);
                    
                    lastId = -1;
                    theHighestId = 0;

                    DataExportOptionsType options = new DataExportOptionsType(this.mainData, DataExportOptionsType.SettingsType.Main);
                    nrOfImportantDigits = options.DigitsPrograms;

                    while (!programClosed)
                    {
                        if (parametersChanged)
                        {
                            parametersChanged = false;
                            break;
                        }
                        bool blockReading = false;
                        List<float> data = new List<float>();
                        int actualRecordId = -1;
                        DateTime dateTime = new DateTime();

                        //demo mode
                        if (demoMode)
                        {
                            // Demo countdown: 25 s after the start it shows 35; after 60 s reading
                            // is blocked and the label shows 0.
                            if (!blockReading)
                            {
                                int timeout;
                                if (DateTime.Now <= this.demoModeStartDateTime.AddSeconds(60))
                                {
                                    timeout = 60 - (int)(DateTime.Now - demoModeStartDateTime).TotalSeconds;
                                }
                                else
                                {
                                    blockReading = true;
                                    timeout = 0;
                                }

                                lblDemoModeTimeout.Dispatcher.Invoke(new Action(() =>
                                {
                                    lblDemoModeTimeout.Content = "(" + timeout.ToString() + ")";
                                }));

                            }
                        }

                        // The whole read-and-draw step runs on the UI thread, so labels and the
                        // chart are set directly; BeginUpdate and EndUpdate group the redraw once
                        // per batch.
                        Dispatcher.Invoke(() =>
                        {
                            lcuWell.BeginUpdate();

                            // Batch size: 0 when blocked or while the left mouse button is held,
                            // so dragging the slider is not overridden; replaySpeed / 10 during
                            // replay; otherwise 200.
                            if (blockReading) numberOfRecordsToRead = 0;
                            else
                            {
                                if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                                {
                                    numberOfRecordsToRead = 0;
                                }
                                else
                                {
                                    if (replayEnabled) numberOfRecordsToRead = this.replaySpeed / 10;
                                    else
                                    {
                                        numberOfRecordsToRead = 200;
                                    }
                                }
                            }


                            //Check if HighestId changed
                            if (lastId >= theHighestId)
                            {
                                theHighestId = db.ReadTheHighestId(visibleChannels);
                                if (theHighestId < lastId) lastId = -1;
                            }

                            // Reads single lines until caught up, the batch is used up, the window
                            // closes, the mouse is pressed or a read fails.
                            while (!programClosed && lastId < theHighestId && numberOfRecordsToRead > 0 && System.Windows.Input.Mouse.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
                            {
                                if (db.ReadDataLineAllChannels(lastId, visibleChannels, this.useModifiedData, ref data, ref dateTime, ref actualRecordId, ref theHighestId))
                                {
                                    numberOfRecordsToRead--;
                                    lastId = actualRecordId;

                                    lblCurrentDataTime.Content = dateTime.ToString("T");
                                    lblDischargeTotal.Content = dmslib.ConvertDouble.ToDouble(data[DISCHARGE], nrOfImportantDigits).ToString();

                                    // Bottom-hole discharge is total minus (surface + wellbore):
                                    // with 10 and 40, a total of 65 shows 15, and any total up to
                                    // 50 shows "-".
                                    if (data[DISCHARGE] > (wellParameters.SurfaceVolume + wellParameters.WellboreVolume))
                                        lblBHDischargeTotal.Content = dmslib.ConvertDouble.ToDouble(data[DISCHARGE] - (wellParameters.SurfaceVolume + wellParameters.WellboreVolume), nrOfImportantDigits).ToString();
                                    else
                                        lblBHDischargeTotal.Content = "-";

                                    lblSurfaceChannelValue.Content = dmslib.ConvertDouble.ToDouble(data[CONCENTRATION], nrOfImportantDigits).ToString();

                                    // The slider's maximum follows the latest discharge, and its
                                    // value is pinned there while live.
                                    srWellView.Maximum = data[DISCHARGE];
                                    srWellView.Value = data[DISCHARGE];

                                    AddPointToView(dateTime, data.ToArray(), db, wellboreViewTableName, channelString, actualRecordId, channelListForSavingDataInDb);
                                }
                                else break;
                            }
                            lcuWell.EndUpdate();
                            RefreshBHCValue();
                        });

                        // Pacing: 200 ms when caught up and 10 ms while behind; in replay the loop
                        // waits while paused and then 100 ms per batch.
                        if (!replayEnabled)
                        {
                            if (lastId == theHighestId) Thread.Sleep(200);
                            else Thread.Sleep(10);
                        }
                        else
                        {
                            while (replayEnabled && !replayStart) Thread.Sleep(100);
                            Thread.Sleep(100);
                        }

                        //QuickJobReport
                        if (quickJobReport)
                        {
                            // In quick job-report mode the window closes once every record up to
                            // the highest id has been read.
                            if (theHighestId == lastId)
                            {
                                Dispatcher.Invoke(() =>
                                {
                                    Close();
                                });
                            }
                        }
                    }
                    // Short pause before the outer loop rebuilds after a parameter change.
                    Thread.Sleep(100);
                }
            });
            // A background thread does not keep the process alive after the window is gone.
            th.IsBackground = true;
            th.Start();
        }
        /// <summary>
        /// The count includes the channel at index itself, so a result above 1 means at least one
        /// other channel has the same user name.
        /// </summary>
        private static bool CheckIfChannelNameIsMoreThanOne(List<ChannelViewType> channels, int index)
        {
            int numerOfCOuters = 0;
            foreach (ChannelViewType x in channels)
            {
                if (channels[index].channelNameUser == x.channelNameUser) numerOfCOuters++;
            }
            if (numerOfCOuters > 1) return true;
            else return false;
        }
        /// <summary>
        /// Two channels named "Flow" on units "A" and "B" become "Flow A" and "Flow B"; a unique
        /// name is returned unchanged.
        /// </summary>
        public static string GetChannelNameUser(List<ChannelViewType> channels, int index)
        {
            if (CheckIfChannelNameIsMoreThanOne(channels, index)) return channels[index].channelNameUser + " " + channels[index].unitConnection;
            else return channels[index].channelNameUser;
        }
        /// <summary>
        /// Looks up the unit by connection and then the channel by name in the selected job; null
        /// if either is missing.
        /// </summary>
        private ChannelType FindChannelOriginInDbList(ChannelViewType channel)
        {
            int index1 = dbList[selectedDbIndex].jobList[selectedJobIndex].unitList.FindIndex(x => x.connection == channel.unitConnection);
            if (index1 == -1) return null;
            int index2 = dbList[selectedDbIndex].jobList[selectedJobIndex].unitList[index1].channelList.FindIndex(x => x.name == channel.channelName);
            if (index2 == -1) return null;

            return dbList[selectedDbIndex].jobList[selectedJobIndex].unitList[index1].channelList[index2];
        }

        /// <summary>
        /// Makes sure the channel table, the data table and a unit entry exist for the generated
        /// unit, using the connection from DB.GetConnectionString(mainData). Existing channel rows
        /// are updated, new ones are inserted, and missing data columns are added. A false return
        /// from any DB call ends the method with false, and steps already done stay done.
        /// </summary>
        private bool CreateTableInDatabase(string identifier, List<ChannelListType> newChannels, string generatedTableName, string generatedUnitName)
        {
            string connectionString = DB.GetConnectionString(this.mainData);
            DB db = new DB(connectionString, this.mainData);
            string unitId = generatedTableName;

            bool exists = false;
            bool columnExists = false;

            //Check if tables exist in DB
            string tableName = DB.GetDataTableName(identifier, unitId);

            string channelTableName = DB.GetChannelTableName(identifier, unitId);
            // A false return stops here; columnExists then decides whether the channel table has
            // to be created.
            if (!db.CheckIfTableExists(channelTableName, out columnExists)) return false;

            if (!columnExists)
            {
                if (!db.CreateChannelTable(identifier, unitId)) return false;

                foreach (ChannelListType channel in newChannels)
                {
                    if (!db.InsertIntoChannelNamesTable(identifier, unitId, channel)) return false;
                }
            }
            else//Check for new channels and add them to tables if new channels exists
            {
                List<ChannelType> channels = db.ReadChannelList(identifier, unitId, dictionary);
                foreach (ChannelListType channel in newChannels)
                {
                    if (!channels.Exists(x => x.name == channel.name))
                    {
                        if (!db.InsertIntoChannelNamesTable(identifier, unitId, channel)) return false;
                    }
                    else
                    {
                        if (!db.UpdateInChannelNamesTable(identifier, unitId, channel.name, channel)) return false;
                    }
                }
            }
            if (!db.CheckIfTableExists(tableName, out exists)) return false;

            if (!exists)
            {
                if (!db.CreateDataTable(identifier, unitId, newChannels)) return false;
            }
            else//Check for new channels and add them to tables if new channels exists
            {
                List<string> channelNames = db.ReadColumnNames(tableName);

                foreach (ChannelListType channel in newChannels)
                {
                    if (!channelNames.Exists(x => x == channel.name))
                    {
                        if (!db.AddColumnInTable(tableName, channel.name)) return false;
                    }
                }
            }
            List<UnitType> unitList = db.ReadUnitList(identifier, dictionary);
            // The unit entry is added only once, with the user name as the five-character language
            // code, a colon, the translated name and a trailing comma.
            if (!unitList.Exists(x => x.connection == unitId))
            {
                UnitListType unit = new UnitListType()
                {
                    id = unitId,
                    name = generatedUnitName,
                    nameUser = dictionary.inFiveCHarLanguage + ":" + dictionary.Translate(generatedUnitName) + ",",
                    channelListFilename = "",
                    manufacturer = "",
                };
                if (!db.InsertIntoUnitListTable(identifier, unit)) return false;
            }

            return true;
        }


        /// <summary>
        /// A discharge of 0 or less clears the chart and ticks and stores a line of zeros.
        /// Otherwise the point gets X = concentration, Y = discharge and the timestamp as Tag, and
        /// it joins the series for its gradient color. The Y range then follows the data, and when
        /// writing is enabled the values that were recorded at the bottom-hole time are stored
        /// under the current record id.
        /// </summary>
        private void AddPointToView(DateTime dateTime, float[] data, DB db, string dcTableName, string channelString, int actualRecordId,
          List<ChannelViewType> channelListForSavingDataInDb)
        {
            var point = new SeriesPoint[1];

            if (data[DISCHARGE] <= 0)
            {//clear view if discharge = 0
                lcuWell.ViewXY.PointLineSeries.Clear();
                lcuWell.ViewXY.YAxes[0].CustomTicks.Clear();
                if (createNewChannels)
                {
                    float[] channelData = new float[channelListForSavingDataInDb.Count];
                    for (int i = 0; i < channelData.Length; i++) channelData[i] = 0;

                    AddPointToDatabase(actualRecordId, dateTime, channelData, db, dcTableName, channelString);
                }
                return;
            }
            point[0].X = data[CONCENTRATION];
            point[0].Y = data[DISCHARGE];
            point[0].Tag = dateTime.ToString(dateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
            AxisYBoundaries[1] = data[DISCHARGE];

            // The color bar maps the concentration to a gradient color within its minimum and
            // maximum.
            Color c = rctColors.GetColor(data[CONCENTRATION]);

            PointLineSeries serieToEdit = null;
            if (lcuWell.ViewXY.PointLineSeries.Count == 0)
            {
                serieToEdit = AddSerie(c);
                lcuWell.ViewXY.PointLineSeries.Add(serieToEdit);
            }
            else serieToEdit = lcuWell.ViewXY.PointLineSeries[lcuWell.ViewXY.PointLineSeries.Count - 1];

            // On a color change the point closes the old series and also starts the new one, so
            // neighboring bars share their boundary point.
            if (serieToEdit.LineStyle.Color != c)
            {
                serieToEdit.AddPoints(point, true);

                serieToEdit = AddSerie(c);
                lcuWell.ViewXY.PointLineSeries.Add(serieToEdit);
            }
            serieToEdit.AddPoints(point, true);
            if (lcuWell.ViewXY.PointLineSeries.Count > 0)
            {
                if (lcuWell.ViewXY.YAxes[0].CustomTicks.Count == 0) AddCustomTick(point[0]);
                else
                {
                    //Add custom tick on every 5'%' interval
                    if (data[DISCHARGE] - lcuWell.ViewXY.YAxes[0].CustomTicks[lcuWell.ViewXY.YAxes[0].CustomTicks.Count - 1].AxisValue >
                        (wellParameters.SurfaceVolume + wellParameters.WellboreVolume) / 20.0) AddCustomTick(point[0]);
                }
            }
            else lcuWell.ViewXY.YAxes[0].CustomTicks.Clear();

            // While the mouse is held the user controls the range; otherwise discharge 65 with
            // surface 10 and wellbore 40 shows Y from 15 to 55.
            if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Released)
            {
                lcuWell.ViewXY.YAxes[0].SetRange(data[DISCHARGE] - wellParameters.WellboreVolume - wellParameters.SurfaceVolume, data[DISCHARGE] - wellParameters.SurfaceVolume);
            }
            // The very wide X range makes each bar span the whole chart width.
            lcuWell.ViewXY.XAxes[0].SetRange(-1e+201, 1.4e+201);

            if (createNewChannels)
            {
                float[] channelData = new float[channelListForSavingDataInDb.Count];

                SeriesPoint bhLine;
                int serieNr;
                // The point at the axis minimum is the record now at the bottom hole; its
                // timestamp selects which stored values are written for this record.
                if (FindPointAtYValue(lcuWell.ViewXY.YAxes[0].Minimum, out bhLine, out serieNr))
                {
                    DateTime dt = DateTime.ParseExact((string)bhLine.Tag, dateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);

                    int recordId = 0;
                    
                    List<float> values = null;

                    if (db.ReadDataLineAllChannelsAtTime(dt, channelListForSavingDataInDb,
                      useModifiedData, ref values, ref recordId))
                    {
                        channelData = values.ToArray();
                    }
                    else
                    {
                        for (int i = 0; i < channelData.Length; i++) channelData[i] = 0;
                    }
                }
                else
                {
                    for (int i = 0; i < channelData.Length; i++) channelData[i] = 0;
                }

                //Save data written on target well (Bottom hole)
                AddPointToDatabase(actualRecordId, dateTime, channelData, db, dcTableName, channelString);
            }
        }
        /// <summary>
        /// Writes are skipped during replay so replayed records do not overwrite stored bottom-hole
        /// data.
        /// </summary>
        private void AddPointToDatabase(int recordId, DateTime dateTime, float[] data, DB db, string dcTableName, string channelString)
        {
            if (!this.replayEnabled)
            {
                db.AddOrUpdatePointInDatabase(recordId, channelString, dateTime, data, dcTableName);
            }
        }


        private void AddCustomTick(SeriesPoint point)
        {
            // The tick is placed at the point's discharge and labeled with its rounded
            // concentration.
            var axisTick = new CustomAxisTick(lcuWell.ViewXY.YAxes[0], point.Y, dmslib.ConvertDouble.ToDouble(point.X, nrOfImportantDigits).ToString());
            lcuWell.ViewXY.YAxes[0].CustomTicks.Add(axisTick);
            lcuWell.ViewXY.YAxes[0].InvalidateCustomTicks();
        }
        private PointLineSeries AddSerie(Color color)
        {
            PointLineSeries myPointLineSeries = new PointLineSeries();
            myPointLineSeries = new PointLineSeries(lcuWell.ViewXY, lcuWell.ViewXY.XAxes[0], lcuWell.ViewXY.YAxes[0]);

            myPointLineSeries.LineStyle.Width = 100f; //Actualy it is the same as height

            myPointLineSeries.PointStyle.Shape = Shape.Rectangle;
            myPointLineSeries.PointStyle.Width = 100;
            myPointLineSeries.PointStyle.Height = 3;
            myPointLineSeries.PointStyle.Color1 = color;
            myPointLineSeries.PointStyle.Color2 = color;
            myPointLineSeries.PointStyle.Color3 = color;
            myPointLineSeries.PointStyle.GradientFill = GradientFillPoint.None;
            myPointLineSeries.PointsVisible = true;
            myPointLineSeries.Highlight = Highlight.None;
            myPointLineSeries.LineStyle.Color = color;

            return myPointLineSeries;
        }
        /// <summary>
        /// Shows the concentration at the lower edge of the Y range and moves the arrow on the
        /// color bar to it; "-" when no point is found.
        /// </summary>
        private void RefreshBHCValue()
        {
            if (lcuWell == null) return;
            if (lcuWell.ViewXY == null) return;

            SeriesPoint point;
            int serieNr = 0;
            if (FindPointAtYValue(lcuWell.ViewXY.YAxes[0].Minimum, out point, out serieNr))
            {
                lblBHChannelValue.Content = dmslib.ConvertDouble.ToDouble(point.X, nrOfImportantDigits).ToString();
                rctColors.ArrowPosition = point.X;
            }
            else
            {
                lblBHChannelValue.Content = "-";
            }
        }
        /// <summary>
        /// Looks up the point at axis maximum + surface volume, which is the latest discharge while
        /// the chart follows live data, or the slider's value while scrolling. From it the surface
        /// concentration, time, total discharge and bottom-hole discharge are shown.
        /// </summary>
        private void SolveSurfaceConcentrationAndDateTimeAndDischarge()
        {
            SeriesPoint point;
            int serieNr = 0;
            if (FindPointAtYValue(lcuWell.ViewXY.YAxes[0].Maximum + wellParameters.SurfaceVolume, out point, out serieNr))
            {
                lblSurfaceChannelValue.Content = dmslib.ConvertDouble.ToDouble(point.X, nrOfImportantDigits).ToString();
                DateTime dateTime = DateTime.ParseExact((string)point.Tag, dateTimeFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
                lblCurrentDataTime.Content = dateTime.ToString("T");

                lblDischargeTotal.Content = dmslib.ConvertDouble.ToDouble(point.Y, nrOfImportantDigits).ToString();
                if (point.Y > (wellParameters.SurfaceVolume + wellParameters.WellboreVolume))
                    lblBHDischargeTotal.Content = dmslib.ConvertDouble.ToDouble(point.Y - (wellParameters.SurfaceVolume + wellParameters.WellboreVolume), nrOfImportantDigits).ToString();
                else
                    lblBHDischargeTotal.Content = "-";
            }
            else
            {
                lblSurfaceChannelValue.Content = "-";
                lblDischargeTotal.Content = "-";

                lblBHDischargeTotal.Content = "-";
            }
        }

        /// <summary>
        /// Needs at least two points across all series; the counting stops once past 2. It searches
        /// the series from last to first, skipping empty ones and those whose first Y is above the
        /// target. In a series with one point it pairs that point with the first point of the next
        /// series. Otherwise, scanning from the end, the first pair whose earlier point has Y below
        /// the target is used. With Ys 10, 20, 30 and target 24, the pair (30, 20) is used and the
        /// closer point, 20, is returned.
        /// </summary>
        private bool FindPointAtYValue(double YValue, out SeriesPoint point, out int serieNr)
        {
            point = new SeriesPoint();
            SeriesPoint pointLower = new SeriesPoint();
            SeriesPoint pointHigher = new SeriesPoint();
            serieNr = -1;

            int counter = 0;
            for (int i = 0; i < lcuWell.ViewXY.PointLineSeries.Count; i++)
            {
                counter += lcuWell.ViewXY.PointLineSeries[i].PointCount;
                if (counter > 2)
                {
                    break;
                }
            }
            if (counter < 2) return false;

            for (int serieCount = lcuWell.ViewXY.PointLineSeries.Count - 1; serieCount >= 0; serieCount--)
            {
                while (lcuWell.ViewXY.PointLineSeries[serieCount].PointCount == 0)
                {
                    serieCount--;
                    if (serieCount < 0) return false;
                }
                while (YValue < lcuWell.ViewXY.PointLineSeries[serieCount].Points[0].Y)
                {
                    serieCount--;
                    if (serieCount < 0) return false;
                }

                if (lcuWell.ViewXY.PointLineSeries[serieCount].PointCount == 1)
                {
                    if (serieCount + 1 < lcuWell.ViewXY.PointLineSeries.Count)
                    {
                        pointLower = lcuWell.ViewXY.PointLineSeries[serieCount + 1].Points[0];
                        pointHigher = lcuWell.ViewXY.PointLineSeries[serieCount].Points[0];
                        point = FindPoint(YValue, pointHigher, pointLower);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                for (int i = lcuWell.ViewXY.PointLineSeries[serieCount].PointCount - 1; i > 0; i--)
                {
                    if (lcuWell.ViewXY.PointLineSeries[serieCount].Points[i - 1].Y < YValue)
                    {
                        pointLower = lcuWell.ViewXY.PointLineSeries[serieCount].Points[i];
                        pointHigher = lcuWell.ViewXY.PointLineSeries[serieCount].Points[i - 1];
                        point = FindPoint(YValue, pointHigher, pointLower);
                        return true;
                    }
                }
            }
            return false;

        }
        /// <summary>
        /// Returns whichever argument is closer in Y to YValue; on a tie the second argument is
        /// returned.
        /// </summary>
        private SeriesPoint FindPoint(double YValue, SeriesPoint pointLower, SeriesPoint pointHigher)
        {
            if (ABS(YValue, pointLower.Y) < ABS(YValue, pointHigher.Y)) return pointLower;
            else return pointHigher;
        }

        /// <summary>
        /// Searches one series, returning false outside its Y span; a single point is returned as
        /// it is, and otherwise the nearer of the first pair scanning back whose lower Y is below
        /// YValue.
        /// </summary>
        private bool FindPoint(PointLineSeries serie, double YValue, out SeriesPoint point)
        {
            point = new SeriesPoint();
            if (serie.PointCount == 0) return false;
            if (YValue < serie.Points[0].Y) return false;
            if (YValue > serie.Points[serie.PointCount - 1].Y) return false;
            if (serie.PointCount == 1) { point = serie.Points[0]; return true; }

            for (int j = serie.PointCount - 2; j >= 0; j--)
            {
                if (serie.Points[j].Y < YValue)
                {
                    if (ABS(YValue, serie.Points[j].Y) < ABS(YValue, serie.Points[j + 1].Y))
                        point = serie.Points[j];
                    else point = serie.Points[j + 1];
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Absolute difference of the two numbers.
        /// </summary>
        private double ABS(double number1, double number2)
        {
            if (number1 > number2) return number1 - number2;
            else return number2 - number1;
        }

        private string AxisY_FormatValueLabel(AxisBase axis, double value)
        {

            return null;
        }

        private void cmChannels_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling the channel dialog from the menu closes the window.
            if (!ChooseChannels()) Close();
        }
        /// <summary>
        /// In demo mode or with creation locked, the dialog is offered without creating channels.
        /// On OK the dialog returns both indexes, the modified-data choice and createNewChannels.
        /// The volume unit then comes from the first channel, reading restarts, the labels refresh,
        /// the settings are saved, the unit converter is rebuilt for the chosen server and the well
        /// volumes are reread.
        /// </summary>
        private bool ChooseChannels()
        {
            if (demoMode) lockCreatingData = true;
            if (lockCreatingData)
            {
                createNewChannels = false;
            }
            SelectChannels selChan = new SelectChannels(dbList, ldData, mainData, serverIpList,
                primaryServer, secondaryServer, selectedDbIndex, selectedJobIndex, useModifiedData, !lockCreatingData, createNewChannels, dictionary);
            selChan.Owner = this;
            if (selChan.ShowWindow(out selectedDbIndex, out selectedJobIndex, out useModifiedData, out createNewChannels))
            {
                ldData.bottomHoleSettings.VolumeUnit = ldData.channelList[0].channelUnitName;
                parametersChanged = true;
                // On the first call wellParameters is still null, so RefreshLabels returns before
                // using the converter created below.
                RefreshLabels();
                SaveSettings();

                string connectionString = DB.GetConnectionString(dbList[selectedDbIndex].ip, mainData);
                this.unitConverter = new UnitConverter(connectionString, mainData.SQLDatabaseName, "UnitConverter");
                GetAndCalculateWellParameters();
                return true;
            }
            else
            {
                return false;
            }
        }


        private void cmWellParameters_Click(object sender, RoutedEventArgs e)
        {
            string connectionString = DB.GetConnectionString(dbList[selectedDbIndex].ip, mainData);
            DB db = new DB(connectionString, mainData);

            // Only when stored volumes are read does the editor open; its result, or null on
            // cancel, replaces wellParametersOrigin before everything is reread below.
            if (db.ReadWellParameters(dbList[selectedDbIndex].jobList[selectedJobIndex].identifier, ref wellParametersOrigin)) wellParametersOrigin = GetWellParameters();

            GetAndCalculateWellParameters();
        }
        /// <summary>
        /// Both volume units are set to the display unit. The stored volumes are read, or the user
        /// is asked for them; a null result means the dialog was cancelled and closes the window.
        /// RefreshLabels then converts the values and the settings are saved.
        /// </summary>
        private void GetAndCalculateWellParameters()
        {
            if (wellParameters == null) wellParameters = new OldWellParameters();
            wellParameters.SurfaceVolumeUnit = ldData.bottomHoleSettings.VolumeUnit;
            wellParameters.WellboreVolumeUnit = ldData.bottomHoleSettings.VolumeUnit;

            string connectionString = DB.GetConnectionString(dbList[selectedDbIndex].ip, mainData);
            DB db = new DB(connectionString, mainData);

            OldWellParameters wp = new OldWellParameters();
            if (db.ReadWellParameters(dbList[selectedDbIndex].jobList[selectedJobIndex].identifier, ref wp)) wellParametersOrigin = wp;
            else
            {
                wellParametersOrigin = new OldWellParameters();
                wellParametersOrigin = GetWellParameters();
            }

            if (wellParametersOrigin == null)
            {
                Close();
                return;
            }

            RefreshLabels();
            SaveSettings();
        }
        /// <summary>
        /// Converts both volumes from their stored units into the display unit through each unit's
        /// factor and offset. Each label shows the converted value and unit, followed by the
        /// original value and unit in parentheses when the units differ.
        /// </summary>
        private void RefreshLabels()
        {
            if (wellParameters == null || wellParametersOrigin == null || ldData.bottomHoleSettings == null) return;

            if (ldData.channelList.Count >= 2)
            {
                tbSurfaceChannelName.Text = ldData.channelList[1].channelNameUser;
                tbBHChannelName.Text = dictionary.Translate("BottomHole_Prefix") + " " + GetChannelNameUser(ldData.channelList, 1);
            }

            UnitConverter.unitType unitTypeOrigin = unitConverter.GetUnitParameters(wellParametersOrigin.SurfaceVolumeUnit);
            UnitConverter.unitType unitTypeTarget = unitConverter.GetUnitParameters(ldData.bottomHoleSettings.VolumeUnit);
            wellParameters.SurfaceVolume = UnitConverter.CalculateValue(wellParametersOrigin.SurfaceVolume, unitTypeOrigin.factor, unitTypeOrigin.offset,
              unitTypeTarget.factor, unitTypeTarget.offset);

            //Calculate an Wellbore volume
            UnitConverter.unitType unitTypeOrigin2 = unitConverter.GetUnitParameters(wellParametersOrigin.WellboreVolumeUnit);
            wellParameters.WellboreVolume = UnitConverter.CalculateValue(wellParametersOrigin.WellboreVolume, unitTypeOrigin2.factor, unitTypeOrigin2.offset,
              unitTypeTarget.factor, unitTypeTarget.offset);

            if (unitTypeOrigin.name == unitTypeTarget.name)
                lblSurfaceVolume.Content = String.Format("{0} [ {1}]", ConvertDouble.ToDouble(wellParameters.SurfaceVolume, nrOfImportantDigits), dictionary.ExcludeTranslation(unitTypeTarget.nameUser, unitTypeTarget.name));
            else
                lblSurfaceVolume.Content = String.Format("{0} [ {1} ]   ({2} [ {3} ])", ConvertDouble.ToDouble(wellParameters.SurfaceVolume, nrOfImportantDigits), dictionary.ExcludeTranslation(unitTypeTarget.nameUser, unitTypeTarget.name),
                ConvertDouble.ToDouble(wellParametersOrigin.SurfaceVolume, nrOfImportantDigits), dictionary.ExcludeTranslation(unitTypeOrigin.nameUser, unitTypeOrigin.name));

            if (unitTypeOrigin2.name == unitTypeTarget.name)
                lblWellboreVolume.Content = String.Format("{0} [ {1} ]", ConvertDouble.ToDouble(wellParameters.WellboreVolume, nrOfImportantDigits), dictionary.ExcludeTranslation(unitTypeTarget.nameUser, unitTypeTarget.name));
            else
                lblWellboreVolume.Content = String.Format("{0} [ {1} ]   ({2} [ {3} ])", ConvertDouble.ToDouble(wellParameters.WellboreVolume, nrOfImportantDigits), dictionary.ExcludeTranslation(unitTypeTarget.nameUser, unitTypeTarget.name),
                ConvertDouble.ToDouble(wellParametersOrigin.WellboreVolume, nrOfImportantDigits), dictionary.ExcludeTranslation(unitTypeOrigin2.nameUser, unitTypeOrigin2.name));

            
        }
        /// <summary>
        /// Opens the editor on wellParametersOrigin; on OK it sets parametersChanged, writes that
        /// object to the job's record and returns it, and on cancel returns null.
        /// </summary>
        private OldWellParameters GetWellParameters()
        {
            EnterWellParameters ewp = new EnterWellParameters(this.unitConverter, dictionary, wellParametersOrigin);
            ewp.Owner = this;
            if (ewp.ShowWindow())
            {
                parametersChanged = true;

                string connectionString = DB.GetConnectionString(dbList[selectedDbIndex].ip, mainData);
                DB db = new DB(connectionString, mainData);
                db.WriteWellParameters(dbList[selectedDbIndex].jobList[selectedJobIndex].identifier, wellParametersOrigin);

                return wellParametersOrigin;
            }
            else return null;
        }


        private void cmPrint_Click(object sender, RoutedEventArgs e)
        {
            double dpi = 96d;
            double d2 = 96d;

            // Renders the window at 96 dpi into a bitmap the size of gdMainWindow; the print
            // dialog scales it uniformly.
            RenderTargetBitmap rtbs = new RenderTargetBitmap((int)gdMainWindow.ActualWidth, (int)gdMainWindow.ActualHeight, dpi, d2, PixelFormats.Pbgra32);
            rtbs.Render(this);

            System.Windows.Controls.Image image1 = new System.Windows.Controls.Image();
            image1.Stretch = System.Windows.Media.Stretch.Uniform;
            image1.Source = rtbs;

            PrintDialog1 printDialog = new PrintDialog1(image1, this.dictionary);
            printDialog.Owner = this;
            printDialog.ShowDialog();
        }
        private void cmExport_Click(object sender, RoutedEventArgs e)
        {
            double dpi = 96d;
            double d2 = 96d;

            RenderTargetBitmap rtbs = new RenderTargetBitmap((int)gdMainWindow.ActualWidth, (int)gdMainWindow.ActualHeight, dpi, d2, PixelFormats.Pbgra32);
            rtbs.Render(this);

            // The suggested file name is the job name without '.', '/' and ':', so "Job 1/2: A.B"
            // becomes "Job 12 AB".
            ExportDialog export = new ExportDialog(rtbs, this.dictionary, ldData.channelList[0].jobName.Replace(".", "").Replace("/", "").Replace(":", ""));
            export.Owner = this;
            export.ShowDialog();


        }

        /// <summary>
        /// Starting replay sets parametersChanged so reading restarts from the first record. The
        /// replay window opens a quarter of the way down and half way across this window, and it
        /// stays paused until Start is pressed.
        /// </summary>
        private void cmReplay_Click(object sender, RoutedEventArgs e)
        {
            parametersChanged = true;
            cmReplay.IsEnabled = false;
            Replay replay = new Replay(ResizeWindow.GetWindowCoordinates(this).Top + ResizeWindow.GetWindowCoordinates(this).Height / 4, ResizeWindow.GetWindowCoordinates(this).Left + ResizeWindow.GetWindowCoordinates(this).Width / 2);
            replay.buttonPressed += new Replay.ButtonPressed(rp_buttonPressed);
            replay.speedChanged += new Replay.SpeedChanged(rp_speedChanged);
            replay.windowClosing += new Replay.WindowClosing(rp_windowClosing);
            replay.Owner = this;
            replay.Show();
            replayEnabled = true;
            replayStart = false;
        }
        private void rp_windowClosing()
        {
            cmReplay.IsEnabled = true;
            replayEnabled = false;
        }
        private void rp_speedChanged(int speed)
        {
            replaySpeed = speed;
        }
        private void rp_buttonPressed(Replay.Buttons btn)
        {
            switch (btn)
            {
                // Stop restarts reading from the first record by forcing a new outer-loop pass.
                case Replay.Buttons.Stop: { parametersChanged = true; break; }
                case Replay.Buttons.Pause: { replayStart = false; break; }
                case Replay.Buttons.Start: { replayStart = true; break; }
            }

        }

        private void cmColorsAndRange_Click(object sender, RoutedEventArgs e)
        {
            ColorsAndRangeSettings();
        }

        /// <summary>
        /// Exactly five colors are passed to and read back from the dialog. On OK the range and
        /// colors are stored and applied, and reading restarts so all bars are drawn again with the
        /// new gradient.
        /// </summary>
        private void ColorsAndRangeSettings()
        {
            System.Windows.Media.Color[] clrs = {
                (System.Windows.Media.Color)ldData.bottomHoleSettings.barBolors[0],
                (System.Windows.Media.Color)ldData.bottomHoleSettings.barBolors[1],
                (System.Windows.Media.Color)ldData.bottomHoleSettings.barBolors[2],
                (System.Windows.Media.Color)ldData.bottomHoleSettings.barBolors[3],
                (System.Windows.Media.Color)ldData.bottomHoleSettings.barBolors[4],
                };

            ColorsAndRange cr = new ColorsAndRange(ldData.bottomHoleSettings.Minimum, ldData.bottomHoleSettings.Maximum, clrs);
            cr.Owner = this;
            if (cr.ShowWindow(out double mini, out double maxi, out clrs))
            {
                ldData.bottomHoleSettings.Minimum = mini;
                ldData.bottomHoleSettings.Maximum = maxi;
                ldData.bottomHoleSettings.barBolors[0] = (SerializedColor)clrs[0];
                ldData.bottomHoleSettings.barBolors[1] = (SerializedColor)clrs[1];
                ldData.bottomHoleSettings.barBolors[2] = (SerializedColor)clrs[2];
                ldData.bottomHoleSettings.barBolors[3] = (SerializedColor)clrs[3];
                ldData.bottomHoleSettings.barBolors[4] = (SerializedColor)clrs[4];
                SetBarColorsAndRange();
                parametersChanged = true;
            }
        }
        /// <summary>
        /// Copies the range and the five gradient colors from the settings onto the color bar that
        /// AddPointToView reads colors from.
        /// </summary>
        private void SetBarColorsAndRange()
        {
            rctColors.Minimum = ldData.bottomHoleSettings.Minimum;
            rctColors.Maximum = ldData.bottomHoleSettings.Maximum;

            rctColors.Gradient_1 = (System.Windows.Media.Color)ldData.bottomHoleSettings.barBolors[0];
            rctColors.Gradient_2 = (System.Windows.Media.Color)ldData.bottomHoleSettings.barBolors[1];
            rctColors.Gradient_3 = (System.Windows.Media.Color)ldData.bottomHoleSettings.barBolors[2];
            rctColors.Gradient_4 = (System.Windows.Media.Color)ldData.bottomHoleSettings.barBolors[3];
            rctColors.Gradient_5 = (System.Windows.Media.Color)ldData.bottomHoleSettings.barBolors[4];
        }

        /// <summary>
        /// Reacts only while the left mouse button is held, so slider moves made by the reading
        /// loop do not trigger it. The Y range becomes [value - wellbore - surface, value -
        /// surface], and the bottom and surface values are recomputed.
        /// </summary>
        private void srWellView_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                Slider srWellView2 = sender as Slider;
                lcuWell.ViewXY.YAxes[0].SetRange(srWellView2.Value - wellParameters.WellboreVolume - wellParameters.SurfaceVolume, srWellView2.Value - wellParameters.SurfaceVolume);

                RefreshBHCValue();
                SolveSurfaceConcentrationAndDateTimeAndDischarge();
                lcuWell.ViewXY.XAxes[0].SetRange(-1e+201, 1.4e+201);
            }
        }

        private void srWellView_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                // Each wheel step moves the slider by 1/1000 of its span, clamped to its ends; a
                // span of 0 to 2000 moves by 2.
                srWellView.Value += (srWellView.Maximum - srWellView.Minimum) / 1000.0;
                if (srWellView.Value > srWellView.Maximum) srWellView.Value = srWellView.Maximum;
            }
            else
            {
                srWellView.Value -= (srWellView.Maximum - srWellView.Minimum) / 1000.0;
                if (srWellView.Value < srWellView.Minimum) srWellView.Value = srWellView.Minimum;
            }
            lcuWell.ViewXY.YAxes[0].SetRange(srWellView.Value - wellParameters.WellboreVolume - wellParameters.SurfaceVolume, srWellView.Value - wellParameters.SurfaceVolume);

            RefreshBHCValue();
            SolveSurfaceConcentrationAndDateTimeAndDischarge();
            lcuWell.ViewXY.XAxes[0].SetRange(-1e+201, 1.4e+201);
        }
    }
}

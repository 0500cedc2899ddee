/*
 * Starts the viewer window in one of three modes (digital or gauge view, chart view, data table
 * view) and keeps it in step with the DMS process over named pipes. Window_Loaded reads the DMS
 * config, checks the license for the chosen mode, and sets the title, icon, panels and context
 * menu. It then starts the log and a pipe listener named after this process ID. Next it either
 * loads a given settings file and runs the view, or builds a stripped template from the default
 * settings and opens setup. Incoming pipe messages can close the window, rename the current job,
 * move the channels to a new job, refresh channel translations or rebuild the chart. The pipe
 * handlers share ldData, databaseList, currentDbIndex and currentJobIndex with the startup code,
 * and treat an index of -1 as "no job chosen".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using dmslib;
using System.Diagnostics;

using System.Windows.Interop;

using System.Drawing.Printing;

namespace DataViewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Runs the whole startup in a fixed order. The order matters: config and language come
        /// first, then license and mode layout, then log and pipe, then settings or setup. Later
        /// steps read fields that earlier steps fill, such as mainData, dictionary, licStatus,
        /// elStatus and myLog.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Folder of the running assembly; the per-mode window icons are looked up in its
            // images subfolder.
            string executableLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // read dms config file
            if (File.Exists(dmsConfigFilepath))
            {
                // Without the DMS config there is no mainData to build paths, language or database
                // access from, so the else branch closes the window before anything else is set
                // up.
                SaveLoadMainData saveLoadMainData = new SaveLoadMainData();
                mainData = saveLoadMainData.Load(dmsConfigFilepath);
                // Both the license file and the default settings file are resolved under the
                // config folder of the DMS main directory.
                licensePath = Path.Combine(mainData.mainDirectoryPath, mainData.configFolder, mainData.licenseFilename);
                defaultSettingsFilepath = Path.Combine(mainData.mainDirectoryPath, mainData.configFolder, MyGlobals.defaultSettingsFile);
                // The language must be set before any dictionary.Translate call below, or the
                // titles and labels would come out in the previous language.
                SetLanguage(mainData.language);
            }
            else
            {
                Close();
                return;
            }

            // With an explicit settings file the name comes from that path. Otherwise
            // Serialization.GetFilename builds one from mainData and a per-mode code, and
            // gaugeMode decides between the two digital-view codes.
            if (!String.IsNullOrEmpty(currentSettingsFilepath))
            {
                settingsFilename = Path.GetFileName(currentSettingsFilepath);
            }
            else
            {
                if (dataViewerOption == Constants.DIGITALVIEW)
                {
                    if (gaugeMode)
                        settingsFilename = Serialization.GetFilename(mainData, "gsv");
                    else
                        settingsFilename = Serialization.GetFilename(mainData, "dgv");
                }
                else if (dataViewerOption == Constants.CHARTVIEW)
                    settingsFilename = Serialization.GetFilename(mainData, "chv");
                else if (dataViewerOption == Constants.DATATABLEVIEW)
                    settingsFilename = Serialization.GetFilename(mainData, "dtv");
            }

            // Stays false only if the license check fails. iconFilepath stays empty if
            // dataViewerOption matches none of the three modes.
            bool actionAllowed = false;
            string iconFilepath = "";

            if (dataViewerOption == Constants.DIGITALVIEW)
            {
                // Checker.Access returns whether the digital view is licensed and fills licStatus.
                // When it is not licensed, the window keeps running in demo mode unless another
                // instance of this program is already running, in which case it closes.
                actionAllowed = Checker.Access(mainData, licensePath, Checker.Options.digitalView, out licStatus);
                if (!actionAllowed)
                {
                    if (CheckIfDvAlreadyWorks())
                    {
                        Close();
                        return;
                    }
                }

                // The same digital view serves both plain digital display and gauge display; only
                // the title depends on gaugeMode.
                if (!gaugeMode)
                    this.Title = dictionary.Translate("DMSButtonDigitalDisplayView");
                else
                    this.Title = dictionary.Translate("DMSButtonGaugeView");
                iconFilepath = Path.Combine(executableLocation, "images", "dv.png");

                // Requests the top layout for the digital panel; ShowDigitalView only changes the
                // layout in chart mode.
                ShowDigitalView(1);

                // The digital modes show neither the chart grid nor the data table panel.
                gdChartView.Visibility = Visibility.Hidden;
                dpDataTableView.Visibility = Visibility.Hidden;

            }
            else if (dataViewerOption == Constants.CHARTVIEW)
            {
                // Same license rule as the digital view, but checked against the chart-view
                // option.
                actionAllowed = Checker.Access(mainData, licensePath, Checker.Options.chartView, out licStatus);
                if (!actionAllowed)
                {
                    if (CheckIfDvAlreadyWorks())
                    {
                        Close();
                        return;
                    }
                }

                this.Title = dictionary.Translate("DMSButtonChartView");
                iconFilepath = Path.Combine(executableLocation, "images", "chart.png");
                WrapPanel wp = wpLegendOutside1;

                // Chart mode shows the chart grid and hides the data table.
                gdChartView.Visibility = Visibility.Visible;
                dpDataTableView.Visibility = Visibility.Hidden;

                // Right mouse button handlers are attached only in chart mode; the other modes
                // never receive them.
                this.MouseRightButtonUp += new MouseButtonEventHandler(Window_MouseRightButtonUp);
                this.MouseRightButtonDown += new MouseButtonEventHandler(Window_MouseRightButtonDown);
            }
            else if (dataViewerOption == Constants.DATATABLEVIEW)
            {
                // The data table view is not license-checked here, so it always counts as allowed.
                actionAllowed = true;
                this.Title = dictionary.Translate("DMSButtonDataTableView");
                iconFilepath = Path.Combine(executableLocation, "images", "dt.png");

                gdChartView.Visibility = Visibility.Hidden;
                dpDataTableView.Visibility = Visibility.Visible;

                // Fills the record-count combo box from the NumbersOfRecords collection.
                cbNrOfRecords.ItemsSource = NumbersOfRecords;

                // Builds the period filter list in ascending order, from "-" (all periods zero)
                // through 1 second up to 1 hour. Exactly one of sec, min or hour is non-zero in
                // every other entry, and the description is the number followed by the translated
                // unit.
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 0, period_min = 0, period_hour = 0, description = "-" });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 1, period_min = 0, period_hour = 0, description = "1" + dictionary.Translate("sec") });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 2, period_min = 0, period_hour = 0, description = "2" + dictionary.Translate("sec") });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 3, period_min = 0, period_hour = 0, description = "3" + dictionary.Translate("sec") });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 5, period_min = 0, period_hour = 0, description = "5" + dictionary.Translate("sec") });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 10, period_min = 0, period_hour = 0, description = "10" + dictionary.Translate("sec") });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 20, period_min = 0, period_hour = 0, description = "20" + dictionary.Translate("sec") });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 30, period_min = 0, period_hour = 0, description = "30" + dictionary.Translate("sec") });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 0, period_min = 1, period_hour = 0, description = "1" + dictionary.Translate("min") });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 0, period_min = 2, period_hour = 0, description = "2" + dictionary.Translate("min") });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 0, period_min = 3, period_hour = 0, description = "3" + dictionary.Translate("min") });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 0, period_min = 5, period_hour = 0, description = "5" + dictionary.Translate("min") });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 0, period_min = 10, period_hour = 0, description = "10" + dictionary.Translate("min") });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 0, period_min = 15, period_hour = 0, description = "15" + dictionary.Translate("min") });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 0, period_min = 20, period_hour = 0, description = "20" + dictionary.Translate("min") });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 0, period_min = 30, period_hour = 0, description = "30" + dictionary.Translate("min") });
                recordPeriodsFilter.Add(new RecordFilterType() { period_sec = 0, period_min = 0, period_hour = 1, description = "1" + dictionary.Translate("hour") });

                // The combo box is bound to the list after it is fully built.
                cbFilter.ItemsSource = recordPeriodsFilter;
            }

            if (actionAllowed)
            {
                // warning2 wins over warning1: both set, or only warning2, gives a red label; only
                // warning1 gives orange. In each case the label shows the license expiry in short
                // date form.
                if (licStatus.warning1 || licStatus.warning2)
                {
                    if (licStatus.warning2)
                        lblDemo.Foreground = Brushes.Red;
                    else
                        lblDemo.Foreground = Brushes.Orange;
                    lblDemo.Content = dictionary.Translate("LicenseExpirationDate") + ": " + licStatus.expDate.ToShortDateString();
                    gdDemo.Visibility = Visibility.Visible;
                }
                else
                {
                    gdDemo.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // An unlicensed start still loads the full window but shows the demo banner in
                // red.
                lblDemo.Foreground = Brushes.Red;
                lblDemo.Content = dictionary.Translate("DemoMode");
                gdDemo.Visibility = Visibility.Visible;
            }

            // can we use Event Logger module?
            Checker.Access(mainData, licensePath, Checker.Options.eventLogger, out elStatus);

            InitializeContextMenu(dataViewerOption);

            // load icon from filepath
            ImageSourceConverter c = new ImageSourceConverter();
            // The icon is set from the path chosen in the mode branch above.
            this.Icon = (ImageSource)c.ConvertFromString(iconFilepath);

            // get primary and secondary database for given machine
            ServerList = DB.GetServerList(System.Environment.MachineName, primaryServer, secondaryServer, serverIpList, mainData.SQLServerName);

            // initialize log
            myLog = new MyLog(mainData.myIp, mainData.mainDirectoryPath, mainData.logFolder, System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);
            // UDP output of the log is switched off; messages are only saved.
            myLog.UdpEnabled = false;
            myLog.Save("Program Start. Mode: " + dataViewerOption);

            // start the named pipe client
            NamedPipe_StartListen(Process.GetCurrentProcess().Id.ToString(), 1);

            // if mode 1, load settings from settingsFilepath
            if (!String.IsNullOrEmpty(currentSettingsFilepath))
            {
                // Mode with a settings file: the window is built directly from the saved layout
                // and channels.
                myLog.Save("Reading settings from " + currentSettingsFilepath);
                ldData = LoadSettings(currentSettingsFilepath);

                // If the databases behind the saved channels cannot be read, DMS is sent the
                // loaded message with this process ID, and then the window closes.
                databaseList = ReadDatabases(ldData.channelList);
                if (databaseList == null)
                {
                    if (!String.IsNullOrEmpty(currentSettingsFilepath))
                    {
                        NamedPipe_SendToDMS(Constants.NP_CHARTVIEW_LOADED + Process.GetCurrentProcess().Id);
                    }
                    Close();
                    return;
                }

                // orderIndex is set to the position in the saved list, so channel i gets
                // orderIndex i. Each channel is then matched against the databases just read,
                // passing the same index.
                for (int i = 0; i < ldData.channelList.Count; i++)
                {
                    ldData.channelList[i].orderIndex = i;

                    SelectingChannels.ChangeIdInChannel(ldData.channelList[i], i, databaseList);
                }

                // Apply the saved frame style and window parameters before the view is built.
                ChangeWindowStyle();
                LoadWindowParameters();

                int colorTheme = MyGlobals.DefaultColorTheme;
                colorTheme = ldData.colorTheme;

                // A zero legend font size forces a 3D border frame style, and so does a zero
                // digital labels font size further down. In chart mode the X axis is always set to
                // autoscale on load, and gaugeMode is taken from the file.
                if (ldData.chartViewSettings != null)
                {
                    if (ldData.chartViewSettings.legendLabelsFontSize == 0)
                        WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
                    if (dataViewerOption == Constants.CHARTVIEW)
                    {
                        ldData.chartViewSettings.axisX.axisXAutoScaling = true;

                        gaugeMode = ldData.chartViewSettings.GaugeMode;
                    }
                    // Files without event logger settings get a new object. If the chart had
                    // ShowEvents on, events stay visible but the info, warning and alarm hide
                    // flags are all set.
                    if (ldData.eventLoggerSettings == null)
                    {
                        ldData.eventLoggerSettings = new EventLoggerSettings();
                        if (ldData.chartViewSettings.ShowEvents)
                        {
                            ldData.eventLoggerSettings.HideEvents = false;
                            ldData.eventLoggerSettings.HideInfo = true;
                            ldData.eventLoggerSettings.HideWarnings = true;
                            ldData.eventLoggerSettings.HideAlarms = true;
                        }
                    }
                }

                if (ldData.digitalViewSettings != null)
                {
                    if (ldData.digitalViewSettings.labelsFontSize == 0)
                        WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow;
                }

                SetBackgroundStyle();

                // Each mode builds its view from ldData. Chart mode also runs the digital view,
                // because the chart window carries a digital panel of its own.
                if (dataViewerOption == Constants.DIGITALVIEW)
                {
                    RunDigitalView(ldData);

                    // After the digital view is built, DMS is told it has loaded, with this
                    // process ID appended.
                    Process currentProcess = Process.GetCurrentProcess();
                    if (!String.IsNullOrEmpty(currentSettingsFilepath))
                        NamedPipe_SendToDMS(Constants.NP_DIGITALVIEW_LOADED + currentProcess.Id);
                }
                if (dataViewerOption == Constants.CHARTVIEW)
                {
                    RunChartView(ldData);
                    RunDigitalView(ldData);
                }
                if (dataViewerOption == Constants.DATATABLEVIEW)
                {
                    // The date pickers are set before the data table is filled.
                    SetDtPickers();
                    RunDataTableView();
                }
            }

            // No settings were loaded. The default settings file is used only as a style template,
            // and every job-specific part of it is cleared so that setup starts empty.
            if (ldData == null)
            {
                if (File.Exists(defaultSettingsFilepath))
                {
                    myLog.Save("Reading default settings");
                    // The title set for the mode above is kept, rather than the title stored in
                    // the default file.
                    string oldTitle = Title;
                    ldData = LoadSettings(defaultSettingsFilepath);

                    if (ldData != null)
                    {
                        if (ldData.eventLoggerSettings == null)
                        {
                            ldData.eventLoggerSettings = new EventLoggerSettings();
                        }

                        ldData.WindowTitle = oldTitle;
                        ldData.WindowFrameStyle = MyGlobals.defaultWindowFrameStyle;
                        ChangeWindowStyle();

                        // In chart mode the template never starts in gauge mode. Axes are dropped
                        // (set to null after clearing), and the X axis returns to autoscale on a
                        // linear scale without a start point.
                        if (ldData.chartViewSettings != null)
                        {
                            if (dataViewerOption == Constants.CHARTVIEW)
                            {
                                ldData.chartViewSettings.GaugeMode = false;
                                gaugeMode = ldData.chartViewSettings.GaugeMode;
                            }
                            if (ldData.chartViewSettings.axes != null)
                            {
                                ldData.chartViewSettings.axes.Clear();
                                ldData.chartViewSettings.axes = null;
                            }
                            if (ldData.chartViewSettings.axisX != null)
                            {
                                ldData.chartViewSettings.axisX.axisXAutoScaling = true;
                                ldData.chartViewSettings.axisX.startPoint = false;
                                ldData.chartViewSettings.axisX.logarithmicScale = false;
                            }
                            if (ldData.chartViewSettings.series != null)
                                ldData.chartViewSettings.series.Clear();
                        }
                        // Alarms, value boxes, horizontal lines, series and the event list
                        // position all come from a specific job's channels, so they are removed
                        // from the template.
                        if (ldData.alarms != null)
                            ldData.alarms.Clear();
                        if (ldData.digitalViewSettings != null)
                        {
                            if (ldData.digitalViewSettings.valueBoxes != null)
                            {
                                ldData.digitalViewSettings.valueBoxes.Clear();
                            }
                        }
                        if (ldData.HorizontalLines != null)
                            ldData.HorizontalLines.Clear();
                        if (ldData.chartViewSettings != null)
                            ldData.chartViewSettings.EventListPosition = null;

                        SetBackgroundStyle();
                    }
                }

                // Reached when there is no default file or it failed to load. A bare LDData with
                // the current title and the default frame style is used instead.
                if (ldData == null)
                {
                    ldData = new LDData();
                    ldData.WindowTitle = Title;
                    ldData.WindowFrameStyle = MyGlobals.defaultWindowFrameStyle;
                    ChangeWindowStyle();

                    SetBackgroundStyle();
                }

                // Setup starts with no databases until a preselected job, if any, adds one.
                databaseList = new List<DatabaseType>();

                // A zero title font size is replaced by the default.
                if (ldData.titleFontSize == 0)
                    ldData.titleFontSize = MyGlobals.defaultTitleFontSize;

                // selectedJob must be "connection;identifier" with exactly two parts. For example
                // "host1;J42" gives connection "host1" and identifier "J42"; a value with no ';'
                // or with more than one is ignored.
                if (!String.IsNullOrEmpty(selectedJob))
                {
                    string connection = "";
                    string identifier = "";

                    char[] delimiterChars = { ';' };
                    string[] data = selectedJob.Split(delimiterChars);

                    if (data.Length == 2)
                    {
                        connection = data[0];
                        identifier = data[1];

                        string connectionString = DB.CreateConnectionString(connection, mainData.SQLServerName, mainData.SQLAdminName, mainData.SQLAdminPassword);

                        // The new entry stores the connection as ip and the SQL server name as
                        // port. It becomes index 0, because databaseList was just emptied.
                        DatabaseType outDbData = new DatabaseType() { ip = connection, port = mainData.SQLServerName };
                        databaseList.Add(outDbData);
                        DB db = new DB(connectionString, mainData);
                        currentDbIndex = 0;
                        databaseList[currentDbIndex].jobList = db.ReadJobList();
                        currentJobIndex = -1;
                        // currentJobIndex stays -1 when the list is empty or no job has the given
                        // identifier.
                        if (databaseList[currentDbIndex].jobList.Count > 0)
                            currentJobIndex = databaseList[currentDbIndex].jobList.FindIndex(x => x.identifier == identifier);

                        // With no matching job, the database selection is also reset and
                        // selectedJob is cleared, so setup opens with nothing chosen.
                        if (currentJobIndex == -1)
                        {
                            currentDbIndex = -1;
                            selectedJob = "";
                        }
                    }
                }
                // Opens setup in both default paths: from the template and from a bare LDData.
                GoToSetup();
            }

            // need to be at the end due to SW-1615
            this.SizeChanged += new SizeChangedEventHandler(Window_SizeChanged);
        }

        /// <summary>
        /// Only chart mode changes the layout. Style 1, 2 or 3 docks the digital panel at the top,
        /// left or right, with a 10-unit margin on the sides away from the window edge. Any other
        /// value hides the panel's scroll viewer. The chart is then redrawn from ldData.
        /// </summary>
        public void ShowDigitalView(int digitalViewStyle)
        {
            if (dataViewerOption == Constants.CHARTVIEW)
            {
                if (digitalViewStyle == 1) // TOP
                {
                    DockPanel.SetDock(gdDigitalView, Dock.Top);
                    gdDigitalView.Margin = new Thickness(0, 10, 0, 0);
                    svDigitalView.Visibility = Visibility.Visible;
                }
                else if (digitalViewStyle == 2) // LEFT
                {
                    DockPanel.SetDock(gdDigitalView, Dock.Left);
                    gdDigitalView.Margin = new Thickness(10, 10, 0, 0);
                    svDigitalView.Visibility = Visibility.Visible;
                }
                else if (digitalViewStyle == 3) // RIGHT
                {
                    DockPanel.SetDock(gdDigitalView, Dock.Right);
                    gdDigitalView.Margin = new Thickness(0, 10, 10, 0);
                    svDigitalView.Visibility = Visibility.Visible;
                }
                else
                {
                    svDigitalView.Visibility = Visibility.Hidden;
                }

                UpdateChart(ldData, false);
            }
        }

        /// <summary>
        /// Sets context-menu visibility per mode: chart mode shows every entry; digital mode keeps
        /// print, export, channels, alarms and settings; table mode keeps the same without alarms.
        /// The two checks at the end run after the mode settings, so they override them.
        /// </summary>
        private void InitializeContextMenu(string mode)
        {
            if (mode == Constants.DIGITALVIEW)
            {
                // hide menu
                cmView.Visibility = Visibility.Hidden;
                cmRectangleFunction.Visibility = Visibility.Hidden;
                cmAnnotation.Visibility = Visibility.Hidden;
                cmShowEvents.Visibility = Visibility.Hidden;

                // show menu
                cmPrint.Visibility = Visibility.Visible;
                cmExport.Visibility = Visibility.Visible;
                cmChannels.Visibility = Visibility.Visible;
                cmSetVirtualChannels.Visibility = Visibility.Hidden;
                cmReplay.Visibility = Visibility.Hidden;
                cmEventLogger.Visibility = Visibility.Hidden;
                cmAnnotation.Visibility = Visibility.Hidden;
                cmAlarms.Visibility = Visibility.Visible;
                cmSettingsAll.Visibility = Visibility.Visible;
                cmHorizontalLines.Visibility = Visibility.Hidden;
                cmXAxis.Visibility = Visibility.Hidden;
            }
            else if (mode == Constants.CHARTVIEW)
            {
                cmView.Visibility = Visibility.Visible;
                cmRectangleFunction.Visibility = Visibility.Visible;
                cmAnnotation.Visibility = Visibility.Visible;

                // show menu
                cmPrint.Visibility = Visibility.Visible;
                cmExport.Visibility = Visibility.Visible;
                cmChannels.Visibility = Visibility.Visible;
                cmSetVirtualChannels.Visibility = Visibility.Visible;
                cmReplay.Visibility = Visibility.Visible;
                cmEventLogger.Visibility = Visibility.Visible;
                cmAnnotation.Visibility = Visibility.Visible;
                cmShowEvents.Visibility = Visibility.Visible;
                cmAlarms.Visibility = Visibility.Visible;
                cmSettingsAll.Visibility = Visibility.Visible;
                cmHorizontalLines.Visibility = Visibility.Visible;
                cmXAxis.Visibility = Visibility.Visible;
            }
            else
            {
                // hide menu
                cmView.Visibility = Visibility.Hidden;
                cmRectangleFunction.Visibility = Visibility.Hidden;
                cmAnnotation.Visibility = Visibility.Hidden;
                cmShowEvents.Visibility = Visibility.Hidden;

                // show menu
                cmPrint.Visibility = Visibility.Visible;
                cmExport.Visibility = Visibility.Visible;
                cmChannels.Visibility = Visibility.Visible;
                cmSetVirtualChannels.Visibility = Visibility.Hidden;
                cmReplay.Visibility = Visibility.Hidden;
                cmEventLogger.Visibility = Visibility.Hidden;
                cmAnnotation.Visibility = Visibility.Hidden;
                cmAlarms.Visibility = Visibility.Hidden;
                cmSettingsAll.Visibility = Visibility.Visible;
                cmHorizontalLines.Visibility = Visibility.Hidden;
                cmXAxis.Visibility = Visibility.Hidden;
            }

            // On a machine whose role is Client, the filtering item of the rectangle function is
            // disabled.
            if (mainData.roleInSystem == RoleInSystem.Client.ToString())
                cmRectFuncFiltering.IsEnabled = false;

            // Without a valid event logger license, both event entries are hidden, even in chart
            // mode.
            if (!elStatus.valid)
            {
                cmEventLogger.Visibility = Visibility.Hidden;
                cmShowEvents.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Replaces the application-wide resource dictionary with the one returned for the given
        /// language, so every window of the application picks up the new resources.
        /// </summary>
        public void SetLanguage(string inFiveCharLang)
        {
            System.Windows.Application.Current.Resources = dictionary.SetLanguage(inFiveCharLang);
        }

        // Named pipes
        private void NamedPipe_StartListen(string namedPipe, int maxNumberOfServerInstances)
        {
            // Both handlers are attached before Listen, so no message or log line can arrive
            // without a subscriber.
            NamedPipes namedPipes = new NamedPipes();
            namedPipes.logMessage += new NamedPipes.LogMessage(NamedPipe_logMessage);
            namedPipes.PipeMessage += new NamedPipes.NamedPipeMessage(NamedPipe_PipeMessage);
            namedPipes.Listen(namedPipe, maxNumberOfServerInstances);
        }

        /// <summary>
        /// DV got named pipe
        /// </summary>
        /// <param name="message"></param>
        private void NamedPipe_PipeMessage(string message)
        {
            // DMS je poslao poruku da se zatvori
            if (message == Constants.NP_CLOSEWINDOW)
            {
                // Pipe messages may arrive off the UI thread, so closing the window goes through
                // the dispatcher.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Close();
                }));
            }
            else if (message.StartsWith(Constants.NP_JOBIDENTIFIER))
            {
                // The payload after the prefix is a job identifier. An empty payload or the
                // literal "Error" is ignored. NewJob runs its database reads on the calling
                // thread.
                if (message.Length > Constants.NP_JOBIDENTIFIER.Length)
                {
                    string identifier = message.Remove(0, Constants.NP_JOBIDENTIFIER.Length);

                    if (identifier != "Error")
                    {
                        NewJob(identifier);
                    }
                }
            }
            else if (message.StartsWith(Constants.NP_IDANDJOBNAME))
            {
                // The payload is a 15-character identifier followed by the job name. For a
                // 20-character payload, characters 0 to 14 form the identifier and 15 to 19 the
                // name. The length check needs more than 16 characters, so the name has at least
                // two.
                if (message.Length > Constants.NP_IDANDJOBNAME.Length)
                {
                    string processString = message.Remove(0, Constants.NP_IDANDJOBNAME.Length);

                    if (processString.Length > 16)
                    {
                        string identifier = processString.Remove(15);
                        string name = processString.Remove(0, 15);

                        // Only applies when a job is currently chosen and it has the identifier
                        // sent. The job name is then updated in the job list, in every channel and
                        // in the title ("WindowTitle - name").
                        if (currentDbIndex != -1 && currentJobIndex != -1)
                        {
                            if (ldData != null)
                            {
                                if (identifier == databaseList[currentDbIndex].jobList[currentJobIndex].identifier)
                                {
                                    databaseList[currentDbIndex].jobList[currentJobIndex].name = name;

                                    if (ldData.channelList != null)
                                    {
                                        foreach (var item in ldData.channelList)
                                        {
                                            item.jobName = name;
                                        }
                                        this.Dispatcher.Invoke(new Action(() => { Title = ldData.WindowTitle + " - " + name; }));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (message.StartsWith(Constants.NP_TRANSLATION_CHANGED))
            {
                // The payload is a job identifier. Blank payloads are ignored, and only the
                // current job's channels are refreshed.
                if (message.Length > Constants.NP_TRANSLATION_CHANGED.Length)
                {
                    string identifier = message.Remove(0, Constants.NP_TRANSLATION_CHANGED.Length);

                    if (!String.IsNullOrWhiteSpace(identifier))
                    {
                        if (currentDbIndex != -1 && currentJobIndex != -1)
                        {
                            if (ldData != null)
                            {
                                if (identifier == databaseList[currentDbIndex].jobList[currentJobIndex].identifier)
                                {
                                    bool reloadWindow = false;

                                    ReloadChannelTranslations(ldData, databaseList, currentDbIndex, currentJobIndex, out reloadWindow);

                                    // reloadWindow is true only if at least one saved channel was
                                    // found in the re-read channel lists. In that case the view
                                    // for the current mode is rebuilt on the UI thread.
                                    if (reloadWindow)
                                    {

                                        this.Dispatcher.Invoke(new Action(() =>
                                        {
                                            if (dataViewerOption == Constants.DIGITALVIEW)
                                            {
                                                RunDigitalView(ldData);
                                            }
                                            else if (dataViewerOption == Constants.CHARTVIEW)
                                            {
                                                RunChartView(ldData);
                                                RunDigitalView(ldData);
                                            }
                                            else if (dataViewerOption == Constants.DATATABLEVIEW)
                                            {
                                                RunDataTableView();
                                            }
                                        }));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (message.StartsWith(Constants.NP_RELOAD))
            {
                // Needs a chosen job and loaded settings; only chart mode rebuilds (chart plus its
                // digital panel).
                if (currentDbIndex != -1 && currentJobIndex != -1)
                {
                    if (ldData != null)
                    {

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (dataViewerOption == Constants.CHARTVIEW)
                            {
                                RunChartView(ldData);
                                RunDigitalView(ldData);
                            }
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Called when new job was created on this pc
        /// </summary>
        /// <param name="identifier"></param>
        private void NewJob(string identifier)
        {
            // Moves the window's channels to the newly created job with the given identifier.
            // Nothing happens without a current job, when the current job's stopJob is no longer
            // default(DateTime), or when there are no channels.
            if (currentDbIndex == -1 || currentJobIndex == -1)
                return;

            // ne želimo prebacivati staru stranicu
            if (databaseList[currentDbIndex].jobList[currentJobIndex].stopJob != default(DateTime))
                return;

            if (ldData.channelList == null)
                return;

            if (ldData.channelList.Count == 0)
                return;

            // The connection uses the server of the first channel; all channels are expected on
            // the same database.
            string connectionString = DB.GetConnectionString(ldData.channelList[0].serverIp, mainData);

            DB db = new DB(connectionString, mainData);

            // After a failed switch the old job list and currentJobIndex are kept, so they still
            // name the job of the channels.
            var oldJobList = databaseList[currentDbIndex].jobList;
            // ReloadDbWithNewJob overwrites the current database's job list even when it fails,
            // which is why oldJobList is put back in the else branch.
            if (ReloadDbWithNewJob(ldData, identifier, databaseList, currentDbIndex, out int newJobIndex))
            {
                currentJobIndex = newJobIndex;
                // The channels are rewritten under a lock on ldData, so code that locks the same
                // object never sees some channels on the old job and some on the new one.
                lock (ldData)
                {
                    foreach (var item in ldData.channelList)
                    {
                        item.identifier = identifier;
                        item.jobName = databaseList[currentDbIndex].jobList[currentJobIndex].name;
                    }
                }

                // The views are rebuilt on the UI thread after the channel data is switched.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (dataViewerOption == Constants.DIGITALVIEW)
                    {
                        RunDigitalView(ldData);
                    }
                    else if (dataViewerOption == Constants.CHARTVIEW)
                    {
                        RunChartView(ldData);
                        RunDigitalView(ldData);
                    }
                    else if (dataViewerOption == Constants.DATATABLEVIEW)
                    {
                        RunDataTableView();
                    }
                }));
            }
            else databaseList[currentDbIndex].jobList = oldJobList;
        }

        /// <summary>
        /// Re-reads the job list and looks up the job with the given identifier, then reads its
        /// units and each unit's channels. Every saved channel found by channel name and unit
        /// connection is marked selected and counted. Success means every saved channel was found.
        /// For example, 3 saved channels with only 2 found returns false. Also false if the job is
        /// missing, its unit list is null, or any unit's channel list is null. The job index is
        /// returned through selectedJobIndex (-1 if not found).
        /// </summary>
        private bool ReloadDbWithNewJob(LDData lddata, string identifier, List<DatabaseType> dbList, int selectedDbIndex, out int selectedJobIndex)
        {
            string connectionString = DB.GetConnectionString(ldData.channelList[0].serverIp, mainData);
            DB db = new DB(connectionString, mainData);

            dbList[selectedDbIndex].jobList = db.ReadJobList();

            selectedJobIndex = -1;
            if (dbList[selectedDbIndex].jobList.Count > 0)
                selectedJobIndex = dbList[selectedDbIndex].jobList.FindIndex(x => x.identifier == identifier);

            int nrOfSelectedChannels = 0;

            if (selectedJobIndex != -1)
            {
                // The new job's units and channels are stored in dbList even when the method later
                // returns false.
                dbList[selectedDbIndex].jobList[selectedJobIndex].unitList = db.ReadUnitList(identifier, dictionary);
                if (dbList[selectedDbIndex].jobList[selectedJobIndex].unitList != null)
                {
                    foreach (var unit in dbList[selectedDbIndex].jobList[selectedJobIndex].unitList)
                    {
                        unit.channelList = db.ReadChannelList(identifier, unit.connection, dictionary);
                        if (unit.channelList != null)
                        {
                            foreach (var ch in lddata.channelList)
                            {
                                int foundIndex = unit.channelList.FindIndex(x => x.name == ch.channelName && unit.connection == ch.unitConnection);
                                if (foundIndex != -1)
                                {
                                    unit.channelList[foundIndex].isSelected = true;
                                    nrOfSelectedChannels++;
                                }
                            }
                        }
                        else
                            return false;
                    }

                    if (lddata.channelList.Count != nrOfSelectedChannels)
                        return false;
                    else
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Re-reads the channel lists of every unit of the chosen job and copies fresh translations
        /// into both the saved channels and the cached unit channels. It reports through
        /// reloadWindow whether any saved channel changed.
        /// </summary>
        private void ReloadChannelTranslations(LDData lddata, List<DatabaseType> dbList, int selectedDbIndex, int selectedJobIndex, out bool reloadWindow)
        {
            reloadWindow = false;

            // With no saved channels there is nothing to refresh, and reloadWindow stays false.
            if (ldData.channelList == null || ldData.channelList.Count == 0)
                return;

            string connectionString = DB.GetConnectionString(ldData.channelList[0].serverIp, mainData);
            DB db = new DB(connectionString, mainData);

            if (dbList[selectedDbIndex].jobList[selectedJobIndex].unitList != null)
            {
                foreach (var unit in dbList[selectedDbIndex].jobList[selectedJobIndex].unitList)
                {
                    List<ChannelType> refreshedChannelList = db.ReadChannelList(dbList[selectedDbIndex].jobList[selectedJobIndex].identifier, unit.connection, dictionary);

                    // A unit whose re-read returns null is skipped and keeps its old names.
                    if (refreshedChannelList != null)
                    {
                        foreach (var ch in lddata.channelList)
                        {
                            int foundIndex = refreshedChannelList.FindIndex(x => x.name == ch.channelName && unit.connection == ch.unitConnection);
                            if (foundIndex != -1)
                            {
                                // Saved channels are matched by channel name and unit connection;
                                // their display name is rebuilt from the fresh translations, with
                                // the raw name passed in alongside.
                                ch.channelNameUser = dictionary.ExcludeTranslation(refreshedChannelList[foundIndex].channelTranslations, refreshedChannelList[foundIndex].name);
                                reloadWindow = true;
                            }
                        }

                        // The cached unit channels are matched by name alone, since the list
                        // already belongs to this unit. Their user name and translations are
                        // replaced.
                        for (int i = 0; i < unit.channelList.Count; i++)
                        {
                            int foundIndex = refreshedChannelList.FindIndex(x => x.name == unit.channelList[i].name);
                            if (foundIndex != -1)
                            {
                                unit.channelList[i].nameUser = refreshedChannelList[foundIndex].nameUser;
                                unit.channelList[i].channelTranslations = refreshedChannelList[foundIndex].channelTranslations;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pipe log lines go into the same log as the rest of the program.
        /// </summary>
        private void NamedPipe_logMessage(string message)
        {
            myLog.Save(message);
        }

        /// <summary>
        /// Each message is sent to the pipe named "DMS" with a fresh NamedPipes object; the 1000 is
        /// passed through as Send's third argument.
        /// </summary>
        private void NamedPipe_SendToDMS(string message)
        {
            NamedPipes namedPipes = new NamedPipes();
            namedPipes.Send(message, "DMS", 1000);
        }

        /// <summary>
        /// Demo mode: more than one CV/DV instances
        /// </summary>
        /// <returns></returns>
        private bool CheckIfDvAlreadyWorks()
        {
            // Counts running processes named like this assembly, this one included. A second match
            // means another instance is running, so the demo-mode message box is shown and true is
            // returned. With only this process running the result is false.
            int s = 0;
            string myProcessName = Assembly.GetExecutingAssembly().GetName().Name;
            foreach (Process p in Process.GetProcesses())
            {
                if (p.ProcessName == myProcessName)
                {
                    s++;
                    if (s >= 2)
                    {
                        MessageBox.Show(dictionary.Translate("CannotRunMoreCVorDVInDemoMode"),
                            dictionary.Translate("DemoMode"));

                        return true;
                    }
                }
            }

            return false;
        }
    }
}

/*
 * Partial main-window logic that manages the viewer's lifecycle and settings and builds the
 * digital view of value boxes. Channel data is loaded through ReadDatabases and the
 * SelectingChannels dialog in GoToSetup, then handed as LDData to the routine for the active view
 * (chart, digital or data table), chosen by comparing dataViewerOption with the Constants values.
 * The ldData field is shared state: window geometry, colour theme, digital-view layout and alarms
 * all live in it, and SaveSettings serializes it to a temporary file, a default settings file or a
 * job report destination file. A timer polls the window geometry and saves when it changes, and
 * closing the window saves the job report and then deletes the temporary settings file. The
 * digital view tags each value box, alarm entry and value-box style with unitConnection +
 * channelName, and uses that key to link them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.ComponentModel;
using System.Timers;
using dmslib;

using WindowResizeBar;

namespace DataViewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Global variables

        #endregion Global variables

        #region Event handlers

        /// <summary>
        /// The data thread is aborted before anything else so it stops working with the chart while
        /// the job report is saved and the chart is disposed.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (chartGetDataThread != null) chartGetDataThread.Abort();
            
            try
            {
                // Stopping the timer first keeps timer1_Timer from saving window settings while
                // the window is being torn down.
                if (timer1 != null) timer1.Stop();

                #region Add saved data to DataTableView
                // In each view a job report is written only when both destination paths are set;
                // chart view also needs a chart to exist.
                if (dataViewerOption == Constants.CHARTVIEW)
                {
                    if (chart != null)
                    {
                        if (!String.IsNullOrEmpty(jobReportDestinationSettingsFile) && !String.IsNullOrEmpty(jobReportDestinationPictureFile))
                        {
                            JobReportSave();
                        }
                    }
                }
                else if (dataViewerOption == Constants.DIGITALVIEW)
                {
                    if (!String.IsNullOrEmpty(jobReportDestinationSettingsFile) && !String.IsNullOrEmpty(jobReportDestinationPictureFile))
                    {
                        JobReportSave();
                    }
                }
                else if (dataViewerOption == Constants.DATATABLEVIEW)
                {
                    if (!String.IsNullOrEmpty(jobReportDestinationSettingsFile) && !String.IsNullOrEmpty(jobReportDestinationPictureFile))
                    {
                        JobReportSave();
                    }
                }
                #endregion Add saved data to DataTableView

                // dispose chart to prevent exception from slave charts
                if (chart != null)
                {
                    chart.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any failure while closing is only logged; e.Cancel is never set, so the window
                // still closes.
                myLog.Save("WindowClosing: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs after Closing, so any report save has already happened before the temporary
        /// settings file is deleted.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            RemoveTemporarySaveFile();
        }

        /// <summary>
        /// UpdateLegend is given the current ldData and chart so the legend is laid out again for
        /// the new size.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // legend fix
            if (chart == null) return;           

            UpdateLegend(ldData, chart);
        }

        /// <summary>
        /// Polls the window position and size and saves settings only when they differ from the
        /// values stored in ldData, so settings are not rewritten on every tick.
        /// </summary>
        private void timer1_Timer(object sender, EventArgs e)
        {
            if (ldData != null)
            {
                // Nothing is saved while no view has been built: no chart, an empty digital panel,
                // and a mode other than data table view.
                if (chart == null && spDigitalView.Children.Count <= 0 && dataViewerOption != Constants.DATATABLEVIEW) return;
                {
                    // For example, after the user drags the window 10 px to the right, WindowX no
                    // longer matches Left, so SaveWindowParameters copies the new geometry into
                    // ldData and SaveSettings writes it out.
                    if (ldData.WindowHeight != ResizeWindow.GetWindowCoordinates(this).Height ||
                        ldData.WindowWidth != ResizeWindow.GetWindowCoordinates(this).Width ||
                        ldData.WindowX != ResizeWindow.GetWindowCoordinates(this).Left ||
                        ldData.WindowY != ResizeWindow.GetWindowCoordinates(this).Top)
                    {
                        SaveWindowParameters();
                        SaveSettings();
                    }
                }
            }
        }
        #endregion Event handlers

        #region Main functions

        /// <summary>
        /// Connects to the named server with SQL Server authentication and returns the job that
        /// DB.ReadLastJob reports.
        /// </summary>
        public JobType ReadLastJob(string server)
        {
            JobType job;

            // The data source is "server\instance", with the instance name and admin credentials
            // taken from Instance.mainData.
            string connString = string.Format("Server={0}\\{1};User={2};Password={3};Integrated Security=False",
                               server, Instance.mainData.SQLServerName,
                               Instance.mainData.SQLAdminName, Instance.mainData.SQLAdminPassword);
            DB db = new DB(connString, Instance.mainData);
            job = db.ReadLastJob();
            return job;
        }

        /// <summary>
        /// Works out which server and job to use, points every channel at them, checks which
        /// channels exist there, and returns the database list read for those channels, or null
        /// when none can be found.
        /// </summary>
        private List<DatabaseType> ReadDatabases(List<ChannelViewType> channels)
        {
            List<DatabaseType> _databaseList = new List<DatabaseType>();
            JobType newJob = new JobType();

            // selectedJob is expected as "server;jobID"; any other shape leaves the identifier
            // empty so the last job on the primary server is used instead.
            string newServer = primaryServer;        // default server
            if (!string.IsNullOrEmpty(selectedJob))
            {
                char[] delimiterChars = ";".ToArray();

                string[] words = selectedJob.Split(delimiterChars);             // entry server;jobID
                if (words.Length == 2)
                {
                    newServer = words[0];
                    newJob.identifier = words[1];                             
                }
                else newJob.identifier = "";
            }

            // With no job given, the last job on the primary server is read, and the
            // database-selection window is shown centred over this window to pick a database and
            // job.
            if (string.IsNullOrEmpty(selectedJob) || string.IsNullOrEmpty(newJob.identifier))
            {
                newJob = ReadLastJob(primaryServer);
                if (newJob.stopJob.Year >= 2014)
                {
                    double windowX;
                    double windowY;

                    windowX = Left + ResizeWindow.GetWindowCoordinates(this).Width / 2;
                    windowY = Top + ResizeWindow.GetWindowCoordinates(this).Height / 2;

                    List<DatabaseType> _databaseList1 = new List<DatabaseType>();
                    ReadDatabases db = new ReadDatabases(_databaseList1, ServerList, mainData, dictionary, windowX, windowY);
                    _databaseList1 = db.ShowWindow(this, ref currentDbIndex, ref currentJobIndex);
                    // currentDbIndex and currentJobIndex are passed by ref; -1 in either means
                    // nothing was chosen, and newJob keeps what ReadLastJob returned.
                    if (currentDbIndex != -1 && currentJobIndex != -1)
                    {
                        newJob.name = _databaseList1[currentDbIndex].jobList[currentJobIndex].name;
                        newJob.identifier = _databaseList1[currentDbIndex].jobList[currentJobIndex].identifier;
                        newServer = _databaseList1[currentDbIndex].ip;
                    }
                }
            }

            int channelsCount = channels.Count;
            // Every channel is rewritten to the chosen server and job before the existence checks,
            // so those checks run against the new job.
            DB.RenameServerAndJobIdInChannelList(channels, newServer, mainData.SQLServerName, newJob.identifier);

            // Only channels whose unitConnection is not "DC" are counted here; if none of them
            // exists in the job, loading stops with a warning.
            int checkIfChannelsExists = 0;
            foreach (ChannelViewType channel in channels)
            {
                if (channel.unitConnection != "DC")
                {
                    if (DB.CheckIfChannelExists(channel, mainData)) checkIfChannelsExists++;
                }
            }

            if (checkIfChannelsExists == 0)
            {
                MessageBox.Show(this, dictionary.Translate("CannotFindLoadedChannelsInChosenJob!"), dictionary.Translate("Warning!"));
                return null;
            }

            // "DC" channels are checked separately: while any is missing, the user is asked
            // whether to remove them, and answering no repeats the check so the channel can be
            // created elsewhere first.
            bool startedWithZeroExisting = true;
            while (startedWithZeroExisting)
            {
                // create string for missing channels
                string nonexlist = "";
                foreach (ChannelViewType channel in channels)
                {
                    if (channel.unitConnection == "DC")
                    {
                        if (!DB.CheckIfChannelExists(channel, mainData))
                        {
                            nonexlist += channel.channelName + Environment.NewLine;
                        }
                    }
                }

                // An empty list means every "DC" channel was found, which ends the loop at once.
                if (!String.IsNullOrEmpty(nonexlist))
                {
                    if (MyMessageBox.ShowWindow(this, dictionary.Translate("CannotFindSomeLoadedChannelsInChosenJob") +
                        ": " + nonexlist + dictionary.Translate("DoYouWantToRemoveThemFromLoadedSettings?") +
                        Environment.NewLine + "(" + dictionary.Translate("IfNotPressNoCreateChannelInDataCreatorAndPressNo") + ")", "Warning!"))
                        startedWithZeroExisting = false;
                    else startedWithZeroExisting = true;
                }
                else break;
            }


            // Also updates currentDbIndex and currentJobIndex by ref, which later code uses to
            // index databaseList.
            _databaseList = DB.ReadDatabases(channels, mainData, myLog, dictionary, ref currentDbIndex, ref currentJobIndex);

            // channelsCount was taken before the checks, so this only catches a settings file that
            // had no channels at all.
            if (channelsCount == 0)
            {
                MessageBox.Show(this, dictionary.Translate("CannotFindLoadedChannelsInChosenJob!"), dictionary.Translate("Warning!"));
                return null;
            }

            // Channel names are replaced according to the dictionary's language using the database
            // list just read.
            DB.RenameChannelAcordingLanguage(channels, _databaseList, mainData, dictionary);

            return _databaseList;
        }

        /// <summary>
        /// Adds the address only when no equal string is already in serverIpList; exceptions are
        /// swallowed.
        /// </summary>
        private void AddToserverIpList(string ip)
        {
            try
            {
                bool exist = false;
                foreach (string s in serverIpList)
                {
                    if (ip == s) exist = true;
                }
                if (!exist)
                {
                    serverIpList.Add(ip);
                }
            }
            catch { }
        }

        /// <summary>
        /// Shows the channel-selection dialog and, when it is accepted, runs the view for the
        /// current mode with the updated ldData.
        /// </summary>
        private void GoToSetup()
        {
            SelectingChannels sc;
            // The three constructor calls differ only in their second and fifth boolean arguments;
            // digital view changes the second and chart view the fifth.
            if (dataViewerOption == Constants.CHARTVIEW)
            {
                sc = new SelectingChannels(databaseList, true, showModifiedData, true, true, ldData, mainData, currentDbIndex, currentJobIndex, primaryServer,
                ServerList, previousJobName, dictionary, myLog);
            }
            else if (dataViewerOption == Constants.DIGITALVIEW)
            {
                sc = new SelectingChannels(databaseList, false, showModifiedData, true, false, ldData, mainData, currentDbIndex, currentJobIndex, primaryServer,
                ServerList, previousJobName, dictionary, myLog);
            }
            else sc = new SelectingChannels(databaseList, true, showModifiedData, true, false, ldData, mainData, currentDbIndex, currentJobIndex, primaryServer,
                ServerList, previousJobName, dictionary, myLog);

            bool saveSettings = false, exit = false;
            // Whatever the dialog returns, a set exit flag closes the window; a cancelled dialog
            // without exit leaves everything as it was.
            if (sc.ShowWindow(this, ref currentDbIndex, ref currentJobIndex, ref showModifiedData, ref saveSettings, ref exit) == false)
            {
                if (exit)
                {
                    this.Close();
                }
                else
                {
                }
            }
            else
            {
                // Chart view also builds the digital view, because its value boxes highlight chart
                // series on hover.
                if (exit)
                {
                    this.Close();
                }
                else
                {
                    if (saveSettings) SaveSettings();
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
                        SetDtPickers();
                        RunDataTableView();
                    }
                }
            }
        }

        /// <summary>
        /// Fills the start and stop pickers from JobStart/JobEnd or, when those are
        /// default(DateTime), from the selected job in databaseList; currentDbIndex and
        /// currentJobIndex must be valid indices.
        /// </summary>
        public void SetDtPickers()
        {
            bool startTimeNotSet = false;
            // Remembers whether the picker was empty before this call, which is true only before
            // its handler has been attached.
            if (!dtpStartTime.Value.HasValue) startTimeNotSet = true;

            // default(DateTime) works as the "not set" marker for JobStart and JobEnd.
            if (JobStart != new DateTime())
                dtpStartTime.Value = JobStart;
            else dtpStartTime.Value = databaseList[currentDbIndex].
                jobList[currentJobIndex].startJob;

            // The handler is attached after the first assignment, so filling the picker does not
            // raise it, and attaching it only when the picker was empty stops it being added again
            // on later calls; JobStart is then cleared so later calls read from the job.
            if (startTimeNotSet)
            {
                dtpStartTime.ValueChanged += new RoutedPropertyChangedEventHandler<object>(dtpStartTime_ValueChanged);
                JobStart = new DateTime();
            }

            bool stopTimeNotSet = false;
            if (!dtpStopTime.Value.HasValue) stopTimeNotSet = true;

            if (JobEnd != new DateTime())
                dtpStopTime.Value = JobEnd;
            else
            {
                // A job whose stopJob is still default(DateTime) gets the current time as its end.
                if (databaseList[currentDbIndex].jobList[currentJobIndex].stopJob != new DateTime())
                    dtpStopTime.Value = databaseList[currentDbIndex].jobList[currentJobIndex].stopJob;
                else dtpStopTime.Value = DateTime.Now;
            }

            if (stopTimeNotSet)
            {
                dtpStopTime.ValueChanged += new RoutedPropertyChangedEventHandler<object>(dtpStopTime_ValueChanged);
                JobEnd = new DateTime();
            }
        }

        /// <summary>
        /// Deserializes LDData and fills defaults for fields the file left empty; returns null when
        /// deserialization yields null.
        /// </summary>
        public LDData LoadSettings(string filepath)
        {
            LDData _ldData = DeserializeObject<LDData>(filepath);
            if (_ldData != null)
            {
                // Four default title colours are supplied when none were stored, and a zero font
                // size is replaced by the global default.
                if (_ldData._titleColor == null) _ldData._titleColor = new SerializedColor[] {
                    Colors.Cyan, Colors.Black, Colors.DarkBlue, Colors.Black};
                if (_ldData.titleFontSize == 0) _ldData.titleFontSize = MyGlobals.defaultTitleFontSize;
            }
            return _ldData;
        }

        /// <summary>
        /// Without a job report destination, settings go to settingsFilename in the temporary
        /// folder, plus the default settings file when no settings file path is current; with a
        /// destination, they go only to that file.
        /// </summary>
        public void SaveSettings()
        {
            if (String.IsNullOrEmpty(jobReportDestinationSettingsFile) == true)
            {
                string lsFilepath = System.IO.Path.Combine(mainData.mainDirectoryPath, mainData.LSTempFolder, GetLSFilename());
                // Attributes are reset to Normal first so a read-only file can still be
                // overwritten.
                if (System.IO.File.Exists(lsFilepath)) System.IO.File.SetAttributes(lsFilepath, FileAttributes.Normal);
                SerializeObject(lsFilepath, ldData);

                // save to default settings only when loading new settings
                if (string.IsNullOrEmpty(currentSettingsFilepath))
                    SaveDefaultSettings();
            }
            else
            {
                if (System.IO.File.Exists(jobReportDestinationSettingsFile))
                    System.IO.File.SetAttributes(jobReportDestinationSettingsFile, FileAttributes.Normal);
                SerializeObject(jobReportDestinationSettingsFile, ldData);
            }
        }
        // save to current windows user
        public void SaveDefaultSettings()
        {
            // Failures writing the default settings file are ignored, so callers of SaveSettings
            // never see them.
            try
            {
                string defSettingsFilepath = System.IO.Path.Combine(mainData.mainDirectoryPath, mainData.configFolder, MyGlobals.defaultSettingsFile);
                SerializeObject(defSettingsFilepath, ldData);
            }
            catch { }
        }

        /// <summary>
        /// Deletes the temporary settings file written by SaveSettings; with a job report
        /// destination set there is no temporary file and nothing is deleted.
        /// </summary>
        private void RemoveTemporarySaveFile()
        {
            if (String.IsNullOrEmpty(jobReportDestinationSettingsFile) == true)
            {
                // Returns early when the directory, the temporary folder or the view option is
                // missing, so no path is built from empty parts.
                if (string.IsNullOrEmpty(mainData.mainDirectoryPath)) return;
                if (string.IsNullOrEmpty(mainData.LSTempFolder)) return;
                if (string.IsNullOrWhiteSpace(dataViewerOption)) return;

                string lsFilepath = System.IO.Path.Combine(mainData.mainDirectoryPath, mainData.LSTempFolder, GetLSFilename());
                if (System.IO.File.Exists(lsFilepath))
                {
                    System.IO.File.SetAttributes(lsFilepath, FileAttributes.Normal);
                    System.IO.File.Delete(lsFilepath);
                }
            }
        }

        private string GetLSFilename()
        {
            return settingsFilename;
        }

        /// <summary>
        /// Copies the window's current position and size from the resize bar into ldData; they are
        /// written out only when SaveSettings is called afterwards.
        /// </summary>
        private void SaveWindowParameters()
        {
            if (ldData != null)
            {
                double x, y, w, h;

                ucResizeBar.GetWindowParameters(this, out x, out y, out w, out h);

                ldData.WindowHeight = h;
                ldData.WindowWidth = w;
                ldData.WindowX = x;
                ldData.WindowY = y;
            }
        }

        /// <summary>
        /// Applies ldData.WindowFrameStyle: Thin and Thick show the close button, and any other
        /// value removes the frame and collapses the close button.
        /// </summary>
        public void ChangeWindowStyle()
        {
            if (ldData == null) return;
            if (ldData.WindowFrameStyle == (int)ResizeBar.WindowFrameStyle.Thin)
            {
                ucResizeBar.ChangeWindowsFrameStyle(this, ResizeBar.WindowFrameStyle.Thin);
                this.ucCloseButton.Visibility = System.Windows.Visibility.Visible;
                this.ucCloseButton.ShowCloseButton();
                this.ucCloseButton.HideCloseButton(true);
            }
            else if (ldData.WindowFrameStyle == (int)ResizeBar.WindowFrameStyle.Thick)
            {
                ucResizeBar.ChangeWindowsFrameStyle(this, ResizeBar.WindowFrameStyle.Thick);
                this.ucCloseButton.Visibility = System.Windows.Visibility.Visible;
                this.ucCloseButton.ShowCloseButton();
                this.ucCloseButton.HideCloseButton(true);
            }
            else
            {
                ucResizeBar.ChangeWindowsFrameStyle(this, ResizeBar.WindowFrameStyle.None);
                this.ucCloseButton.Visibility = System.Windows.Visibility.Collapsed;
                this.ucCloseButton.HideCloseButton(false);
            }

            // The colour theme resource is applied and the settings saved after the frame change,
            // so the stored style matches what is shown.
            myStyles.SetResource(ldData.colorTheme);
            SaveSettings();
        }

        /// <summary>
        /// Restores the stored position and size through the resize bar; does nothing before ldData
        /// is loaded.
        /// </summary>
        private void LoadWindowParameters()
        {
            if (ldData != null)
            {
                ucResizeBar.LoadWindowParameters(this, ldData.WindowX, ldData.WindowY, ldData.WindowWidth, ldData.WindowHeight);
            }
        }

        #region Serialization & Deserialization functions
        // write
        public void SerializeObject(string dstFilepath, Object obj)
        {
            // Both helpers pass straight through to Serialization, so SaveSettings and
            // LoadSettings use the same format.
            Serialization.SerializeObject(dstFilepath, obj);
        }
        // read
        public static T DeserializeObject<T>(string filepath)
        {
            return Serialization.DeserializeObject<T>(filepath);
        }
        #endregion Serialization i Deserialization functions


        /// <summary>
        /// Set background style of MainWindow
        /// </summary>        
        public void SetBackgroundStyle()
        {
            // Themes 0 to 3 map to the dark, gray, blue and print-view styles; any other value
            // leaves the current style unchanged.
            int colorTheme = ldData.colorTheme;
            if (colorTheme == 1)
                gdMainWindow.Style = FindResource("GrayBackgroundStyle") as Style;
            else if (colorTheme == 0)
                gdMainWindow.Style = FindResource("DarkBackgroundStyle") as Style;
            else if (colorTheme == 2)
                gdMainWindow.Style = FindResource("BlueBackgroundStyle") as Style;
            else if (colorTheme == 3)
                gdMainWindow.Style = FindResource("PrintViewBackgroundStyle") as Style;
        }

        /// <summary>
        /// Forwards every size change of the chart to ChartVisibleChanged.
        /// </summary>
        private void chart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ChartVisibleChanged();
        }

        #endregion Main functions

        /// <summary>
        /// Only the data table view reacts to mouse presses on the main grid; the other views
        /// ignore them.
        /// </summary>
        private void gdMainWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (dataViewerOption == Constants.DIGITALVIEW)
            {
            }
            else if (dataViewerOption == Constants.CHARTVIEW)
            {
            }
            else if (dataViewerOption == Constants.DATATABLEVIEW)
            {
                DataTableViewMouseDown(e);
            }
        }

        /// <summary>
        /// Only chart view supplies a context menu handler; in the other views the event passes
        /// through unchanged.
        /// </summary>
        private void gdMainWindow_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (dataViewerOption == Constants.DIGITALVIEW)
            {
            }
            else if (dataViewerOption == Constants.CHARTVIEW)
            {
                ChartViewContextMenuOpening(e);
            }
            else if (dataViewerOption == Constants.DATATABLEVIEW)
            {
            }
        }

        /// <summary>
        /// Adds one entry to the result for each element of ListA that has no match in ListB; the
        /// entry added is the FindIndex result.
        /// </summary>
        private List<int> FindElementsFromListANotExistingInListB(List<Object> ListA, List<Object> ListB)
        {
            List<int> list = new List<int>();

            int index;
            foreach (Object obj in ListA)
            {
                // Objects are compared with == on Object, which is reference equality, so equal
                // but separate objects count as missing.
                index = ListB.FindIndex(x => x == obj);
                if (index == -1) list.Add(index);
            }

            return list;
        }

        #region Digital view functions
        /// <summary>
        /// Rebuilds the digital view from scratch: prunes and completes per-channel alarm and
        /// value-box settings, groups channels under header labels, creates one value box per
        /// channel, then starts updating, data reading and alarm sound.
        /// </summary>
        public void RunDigitalView(LDData _ldData)
        {
            if (_ldData == null) return;
            // Marks the digital view as changed before it is rebuilt.
            digitalViewIsChanged = true;

            // Clearing first keeps repeated calls, such as from GoToSetup, from stacking duplicate
            // panels.
            spDigitalView.Children.Clear(); 

            List<ChannelViewType> channels = _ldData.channelList;
            if (channels == null) return;

            bool removedChannels = false;

            // Without a valid licence, ldData's channel list is cut down to its first channel and
            // the user is told once.
            if (!licStatus.valid)
            {
                while (ldData.channelList.Count > 1)
                {
                    ldData.channelList.RemoveAt(1);
                    removedChannels = true;
                }
            }

            if (removedChannels)
                MessageBox.Show(dictionary.Translate("RemovedSomeChannelsBecauseOfDemoMode"), dictionary.Translate("DemoMode"));

            // Settings are reset to defaults when absent or when labelsFontSize is 0, which marks
            // them as never initialised.
            bool isSetting = false;
            if (_ldData.digitalViewSettings == null)
            {
                isSetting = true;
            }
            else
            {
                if (_ldData.digitalViewSettings.labelsFontSize == 0) isSetting = true;
            }
            if (isSetting)
            {
                _ldData.digitalViewSettings = new DigitalViewSettingsType();
                DigitalViewSettingsType settings = _ldData.digitalViewSettings;
                // The loop runs over all four themes, but only the current colorTheme sets
                // labelsColor; the other assignments give the same value each time.
                for (int theme = 0; theme < 4; theme++)
                {
                    settings.showLabels = MyGlobals.defaultShowLabels;
                    if (theme == _ldData.colorTheme) settings.labelsColor = MyGlobals.defaultLabelsColor[theme];
                    settings.labelsFontSize = MyGlobals.defaultLabelsFontSize;
                }
                settings.boxStyle = (int)DigitalViewSettingsType.BoxStyleEnum.ValueBoxes;
            }

            // ss is the same object as _ldData.digitalViewSettings, so every change through it is
            // saved with ldData.
            DigitalViewSettingsType ss = _ldData.digitalViewSettings;

            string previousIdentifier = "";
            string previousIp = "";
            List<WrapPanel> channelWrapPanel = new List<WrapPanel>();

            if (channels.Count > 0)
            {
                string connString = DB.GetConnectionString(channels[0].serverIp, mainData);
                UnitConverter uc = new UnitConverter(connString, mainData.SQLDatabaseName, "UnitConverter");

                if (String.IsNullOrEmpty(titleFromArguments)) Title = _ldData.WindowTitle + " - " + channels[0].jobName;
                else Title = titleFromArguments + " - " + channels[0].jobName;

                List<int> previousChannelIndices = new List<int>();

                #region Create new wrap panel for each identifier of channels sorted by identifier
                if (ss.valueBoxes == null) ss.valueBoxes = new List<ValueBoxViewType>();
                // Iterating backwards lets RemoveAt drop value boxes whose tag matches no loaded
                // channel without skipping the next entry; alarms are pruned the same way below.
                for (int j = ss.valueBoxes.Count - 1; j >= 0; j--)
                {
                    if (channels.FindIndex(x => (x.unitConnection + x.channelName) == ss.valueBoxes[j].tag) == -1)
                    {
                        ss.valueBoxes.RemoveAt(j);
                    }
                }
                if (_ldData.alarms == null) _ldData.alarms = new List<AlarmSettingsType>();
                for (int j = _ldData.alarms.Count - 1; j >= 0; j--)
                {
                    if (channels.FindIndex(x => (x.unitConnection + x.channelName) == _ldData.alarms[j].tag) == -1)
                    {
                        _ldData.alarms.RemoveAt(j);
                    }
                }
                List<Object> notExistingStyles = new List<object>();
                // Each channel gets an alarm entry with limits 0 to 100 and alarms off, and a
                // value-box entry coloured from the channel parameters or the global default, when
                // none exists for its tag.
                for (int i = 0; i < channels.Count; i++)
                {
                    if (_ldData.alarms.FindIndex(x => x.tag == (channels[i].unitConnection + channels[i].channelName)) == -1)
                    {
                        _ldData.alarms.Add(new AlarmSettingsType
                        {
                            tag = channels[i].unitConnection + channels[i].channelName,
                            minAlarmEnabled = false,
                            maxAlarmEnabled = false,
                            maxSoundEnabled = true,
                            minSoundEnabled = true,
                            valueMax = 100,
                            valueMin = 0
                        });
                    }

                    // vbIndex always ends up pointing at this channel's entry, either the existing
                    // one or the one just appended at the end.
                    int vbIndex = ss.valueBoxes.FindIndex(x=>x.tag == (channels[i].unitConnection + channels[i].channelName));
                    if (vbIndex == -1)
                    {
                        Brush brush = UnitList.GetColorFromParameters(channels[i].Parameters);
                        if (brush != null)
                        {
                            Color clr = (Color)brush.GetValue(SolidColorBrush.ColorProperty);
                            ss.valueBoxes.Add(new ValueBoxViewType 
                            {
                                tag = channels[i].unitConnection + channels[i].channelName,
                                backgroundColor = clr
                            });
                        }
                        else
                        {
                            ss.valueBoxes.Add(new ValueBoxViewType
                            {
                                tag = channels[i].unitConnection + channels[i].channelName,
                                backgroundColor = MyGlobals.defaultValueBoxBackgroundColor
                            });
                        }

                        vbIndex = ss.valueBoxes.Count - 1;
                    }

                    // A new group starts whenever identifier or unitConnection changes from the
                    // previous channel, so channels must be ordered by unit for each unit to get
                    // one group.
                    if (channels[i].identifier != previousIdentifier || channels[i].unitConnection != previousIp)
                    {
                        previousChannelIndices.Add(channels.IndexOf(channels[i]));
                        // add labels
                        StackPanel sp = new StackPanel();
                        sp.Orientation = Orientation.Horizontal;
                        sp.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        sp.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        Label identLabel = new Label();
                        identLabel.FontWeight = System.Windows.FontWeights.Bold;
                        identLabel.Content = channels[i].unitNameUser;
                        identLabel.FontSize = ss.labelsFontSize;
                        identLabel.Foreground = new SolidColorBrush(ss.labelsColor);
                        identLabel.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        Label identIp = new Label();
                        identIp.Content = "(" + channels[i].unitConnection + ")";
                        identIp.FontSize = ss.labelsFontSize;
                        identIp.Foreground = new SolidColorBrush(ss.labelsColor);
                        identIp.VerticalAlignment = System.Windows.VerticalAlignment.Center;

                        sp.Children.Add(identLabel);
                        sp.Children.Add(identIp);
                        if (ss.showLabels) sp.Visibility = Visibility.Visible;
                        else sp.Visibility = Visibility.Collapsed;

                        // With labels hidden only the first header is added (collapsed) and only
                        // one wrap panel is made, so every value box goes into that one panel.
                        if (this.spDigitalView.Children.Count == 0 || this.ldData.digitalViewSettings.showLabels)
                        {
                            this.Dispatcher.Invoke(
                            new Action(
                            delegate
                            {
                                this.spDigitalView.Children.Add(sp);
                            })
                            );
                        }

                        if (channelWrapPanel.Count == 0 || this.ldData.digitalViewSettings.showLabels)
                        {
                            channelWrapPanel.Add(new WrapPanel());
                            channelWrapPanel.Last().Tag = channels[i].unitConnection;
                            channelWrapPanel.Last().Style = this.FindResource("MainViewWrapPanelStyle") as Style;
                            spDigitalView.Children.Add(channelWrapPanel.Last());
                        }
                    }

                    UnitConverter.unitType parameters;

                    bool isTextUnit = false;
                    // A channel whose unit has physical size "text list" is shown as text in its
                    // box; an unknown unit counts as not text.
                    if (uc.TryGetUnitParameters(channels[i].channelUnitName, out parameters))
                    {
                        if (parameters.physicalSize == "text list") isTextUnit = true;
                    }
                    // add channels
                    ucValueBox vb = new ucValueBox(databaseList[currentDbIndex].jobList[currentJobIndex], channels[i], dictionary, isTextUnit);
                    // The box colour is rebuilt from the stored ARGB of this channel's value-box
                    // entry.
                    vb.ChannelColor(new SolidColorBrush(Color.FromArgb(ss.valueBoxes[vbIndex].backgroundColor.A,
                        ss.valueBoxes[vbIndex].backgroundColor.R, ss.valueBoxes[vbIndex].backgroundColor.G, ss.valueBoxes[vbIndex].backgroundColor.B)));
                    vb.Tag = channels[i].unitConnection + channels[i].channelName;

                    vb.MouseLeftButtonDown += new MouseButtonEventHandler(vb_MouseLeftButtonDown);
                    vb.MouseEnter += new MouseEventHandler(vb_MouseEnter);
                    vb.MouseLeave += new MouseEventHandler(vb_MouseLeave);

                    // Each box goes into the most recently created wrap panel, which is the
                    // current group.
                    channelWrapPanel.Last().Children.Add(vb);

                    previousIdentifier = channels[i].identifier;
                    previousIp = channels[i].unitConnection;
                }
                #endregion Create new wrap panel for each identifier

                // UpdateDigitalView runs once all boxes exist; the data thread is started only in
                // digital view and only when not already running.
                UpdateDigitalView(_ldData);

                if (dataViewerOption == Constants.DIGITALVIEW)
                {
                    if (digitalViewGetDataThread == null) DigitalViewGetData(_ldData.channelList);
                }

                // AlarmSound is started only when no alarm thread exists yet.
                if (alarmsThread == null)
                {
                    AlarmSound();
                }
            }


            // Settings are saved only when there are channels, since empty lists return early
            // without building anything.
            if (channels.Count > 0)
            {
                SaveSettings();
            }
        }

        /// <summary>
        /// Removes the chart highlight from the series whose index equals the hovered channel's
        /// position in ldData.channelList; series order must follow channel order.
        /// </summary>
        private void vb_MouseLeave(object sender, MouseEventArgs e)
        {
            if (dataViewerOption != Constants.CHARTVIEW) return;
            if (chart == null) return;
            if (ldData.channelList == null) return;
            ucValueBox vb = sender as ucValueBox;
            // The box tag is compared with unitConnection + channelName, the same key set on it in
            // RunDigitalView.
            for (int i = 0; i < ldData.channelList.Count; i++)
            {
                if ((string)vb.Tag == ldData.channelList[i].unitConnection + ldData.channelList[i].channelName)
                {
                    chart.ViewXY.PointLineSeries[i].RemoveHighlight();
                    break;
                }
            }
        }

        /// <summary>
        /// Highlights the chart series at the same index as the matching channel, mirroring
        /// vb_MouseLeave; it only acts in chart view with a chart present.
        /// </summary>
        private void vb_MouseEnter(object sender, MouseEventArgs e)
        {
            if (dataViewerOption != Constants.CHARTVIEW) return;
            if (chart == null) return;
            if (ldData.channelList == null) return;
            ucValueBox vb = sender as ucValueBox;
            for (int i = 0; i < ldData.channelList.Count; i++)
            {
                if ((string)vb.Tag == ldData.channelList[i].unitConnection + ldData.channelList[i].channelName)
                {
                    chart.ViewXY.PointLineSeries[i].SetHighlight();
                    break;
                }
            }
        }

        /// <summary>
        /// Starts dragging a value box by drawing it into imageValueBox and laying that image over
        /// the original box.
        /// </summary>
        private void vb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ucValueBox vb = sender as ucValueBox;

            double dpiX = 96.0;
            double dpiY = 96.0;

            // The box is rendered at 96 DPI into a 32-bit premultiplied bitmap the same size as
            // the box.
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)vb.Width, (int)vb.Height, dpiX, dpiY, PixelFormats.Pbgra32);
            rtb.Render(vb.gdAll);

            imageValueBox.Height = vb.Height;
            imageValueBox.Width = vb.Width;
            imageValueBox.Tag = vb.Tag;
            imageValueBox.Stretch = Stretch.Uniform;
            imageValueBox.Source = null;
            imageValueBox.Source = rtb;
            imageValueBox.Visibility = Visibility.Visible;

            // The press point is taken relative to gdDigitalWiev, while the overlay position comes
            // from the box's offset inside gdDigitalView.
            Point mousePosition = Mouse.GetPosition(this.gdDigitalWiev);

            GeneralTransform gdTransform = vb.TransformToAncestor(this.gdDigitalView);
            Point screenPosition = gdTransform.Transform(new Point(0, 0));

            Canvas.SetLeft(imageValueBox, screenPosition.X);
            Canvas.SetTop(imageValueBox, screenPosition.Y + 2);

            // The stored point is the reference for the drag threshold in svDigitalView_MouseMove.
            this.previousMousePoint = mousePosition;
        }

        /// <summary>
        /// Moves the overlay image only after the mouse has moved beyond the system drag distance
        /// from the press point.
        /// </summary>
        private void svDigitalView_MouseMove(object sender, MouseEventArgs e)
        {
            if (imageValueBox == null) return;
            if (imageValueBox.Visibility != Visibility.Visible) return;

            Point mousePosition = Mouse.GetPosition(this.gdDigitalWiev);

            // For example, with a 4 px threshold, moving 3 px keeps the image still; moving 5 px
            // centres it on the cursor.
            if (Math.Abs(mousePosition.X - previousMousePoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(mousePosition.Y - previousMousePoint.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                // drag and drop
                Canvas.SetLeft(imageValueBox, mousePosition.X - imageValueBox.Width / 2);
                Canvas.SetTop(imageValueBox, mousePosition.Y - imageValueBox.Height / 2);
            }
        }

        /// <summary>
        /// Hides the drag image when the mouse leaves the scroll viewer, which ends the drag.
        /// </summary>
        private void svDigitalView_MouseLeave(object sender, MouseEventArgs e)
        {
            if (imageValueBox == null) return;
            if (imageValueBox.Visibility != Visibility.Visible) return;

            imageValueBox.Visibility = Visibility.Collapsed;
        }

        #endregion Main window functions
    }
}

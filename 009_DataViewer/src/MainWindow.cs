/*
 * Implements the digital value-box view and the start of the chart view inside the main window.
 * Dropping a dragged value box either toggles its series, when released over its own place, or
 * reorders the shared ldData.channelList through MoveItemAfter. That list's order then drives both
 * the rebuilt views and the in-place panel moves. DigitalViewGetData runs an endless background
 * poll that reads the newest rows per channel and hands them to RefreshValueBoxes; it restarts its
 * per-channel ids whenever digitalViewIsChanged is raised. UpdateDigitalView reapplies titles,
 * colours, alarms and sizes to existing boxes, while RunChartView rebuilds the chart and starts
 * its data and alarm threads only once.
 */
using dmslib;
using dct;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;

namespace DataViewer
{
    public partial class MainWindow : Window
    {
        #region Digital view Functions



        /// <summary>
        /// Ends a value-box drag: imageValueBox is the floating copy, and it is acted on only while
        /// visible, so a plain release with no drag does nothing.
        /// </summary>
        private void svDigitalView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (imageValueBox == null)
                return;
            if (imageValueBox.Visibility != Visibility.Visible) return;
            // Hiding first means every release finishes the drag, whichever branch below returns.
            imageValueBox.Visibility = Visibility.Hidden;
            // The string "null" marks "before the first box", which MoveItemAfter turns into
            // insert index 0; tag2 trails one box behind the loop so tag1 holds the previous box's
            // tag.
            string tag1 = "null";
            string tag2 = "null";

            Point mousePos = Mouse.GetPosition(this.gdDigitalWiev);
            ucValueBox closestElement = null;
            // Finds the box the drag began from, the one whose Tag matches the floating copy's
            // Tag.
            foreach (var column in spDigitalView.Children)
            {
                if (column is WrapPanel)
                {
                    WrapPanel current = column as WrapPanel;
                    for (int i = 0; i < current.Children.Count; i++)
                    {
                        ucValueBox vb = current.Children[i] as ucValueBox;
                        if (vb.Tag == imageValueBox.Tag)
                        {
                            closestElement = vb;
                            break;
                        }
                    }
                }
            }
            if (closestElement != null)
            {
                Point point1 = closestElement.TranslatePoint(new Point(0, 0), gdDigitalWiev);
                // The click zone runs from half a width left to one and a half widths right of the
                // box, over its full height: a box at X=100 with width 80 accepts X between 60 and
                // 220, and a release there toggles the series instead of moving it.
                if (mousePos.X > point1.X - (0.5 * closestElement.Width) && mousePos.X < point1.X + (1.5 * closestElement.Width) &&
                    mousePos.Y > point1.Y && mousePos.Y < point1.Y + closestElement.Height)
                {
                    ShowOrHideSerieFromValueBox(closestElement);
                    return;
                }
            }
            // Walks boxes in display order across all panels; tag1 and tag2 are not reset between
            // panels, so the previous-box tag carries over a panel boundary.
            foreach (var column in spDigitalView.Children)
            {
                if (column is WrapPanel)
                {
                    WrapPanel current = column as WrapPanel;
                    for (int i = 0; i < current.Children.Count; i++)
                    {
                        ucValueBox vb = current.Children[i] as ucValueBox;
                        Point p = vb.TranslatePoint(new Point(0, 0), this.gdDigitalWiev);
                        tag1 = tag2;
                        // The drop goes before this box when the mouse is above its top, or inside
                        // its row and left of its horizontal centre.
                        if (p.Y > mousePos.Y || ((p.Y + vb.Height > mousePos.Y) && (p.X + vb.Width / 2 > mousePos.X)))
                        {
                            MoveItemAfter(tag1, (string)imageValueBox.Tag);
                            return;
                        }
                        tag2 = (string)vb.Tag;
                        // For the last box of a panel, a release below its top and past its right
                        // edge places the item after it.
                        if (i == current.Children.Count - 1)
                        {
                            if (mousePos.Y > p.Y && mousePos.X > p.X + vb.Width)
                            {
                                MoveItemAfter(tag2, (string)imageValueBox.Tag);
                                return;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Moves the channel tagged elementTag to just after elementBeforeTag in
        /// ldData.channelList, renumbers all channels, and then either rebuilds the views or moves
        /// the one box between panels.
        /// </summary>
        void MoveItemAfter(string elementBeforeTag, string elementTag)
        {
            List<ChannelViewType> tmpChannelList = ldData.channelList;
            ChannelViewType movedItem = null;

            // A tag is unitConnection followed by channelName, the same string the boxes carry as
            // Tag; an unknown tag leaves everything unchanged.
            int foundIndex = tmpChannelList.FindIndex(x => (x.unitConnection + x.channelName) == elementTag);
            if (foundIndex == -1)
                return;

            movedItem = tmpChannelList[foundIndex];
            // Removing first means the target index below is counted in the shortened list; for
            // [A,B,C] moving C after A gives [A,B], A at 0, insert at 1, so the result is [A,C,B].
            tmpChannelList.RemoveAt(foundIndex);

            int insertIndex = -1;
            if (elementBeforeTag == "null")
                insertIndex = 0;
            else
            {
                insertIndex = tmpChannelList.FindIndex(x => (x.unitConnection + x.channelName) == elementBeforeTag);
                if (insertIndex == -1)
                {
                    // A target that is not in the list (the moved box itself) puts the box first,
                    // in the list and in the panels alike.
                    insertIndex = 0;
                    elementBeforeTag = "null";
                }
                else
                    insertIndex++;
            }
            // Add covers a target that was the last element, where the index equals the count.
            if (insertIndex >= tmpChannelList.Count)
                tmpChannelList.Add(movedItem);
            else
                tmpChannelList.Insert(insertIndex, movedItem);


            // orderIndex is rewritten for every channel after each move, and each channel's id is
            // updated against databaseList, so stored order follows list position.
            for (int i = 0; i < tmpChannelList.Count; i++)
            {
                tmpChannelList[i].orderIndex = i;
                SelectingChannels.ChangeIdInChannel(tmpChannelList[i], i, databaseList);
            }
            // With labels shown, or in chart view, both views are rebuilt from the reordered list;
            // the chart is rebuilt first in chart view.
            if (ldData.digitalViewSettings.showLabels || dataViewerOption == Constants.CHARTVIEW)
            {
                if (dataViewerOption == Constants.CHARTVIEW)
                {
                    RunChartView(ldData);
                }
                RunDigitalView(ldData);
            }
            else
            {
                // Otherwise the existing box control is moved without rebuilding: it is removed
                // from its panel, then reinserted relative to the target box.
                ucValueBox foundVB = null;
                foreach (var column in spDigitalView.Children)
                {
                    if (column is WrapPanel)
                    {
                        WrapPanel current = column as WrapPanel;
                        for (int i = 0; i < current.Children.Count; i++)
                        {
                            ucValueBox vb = current.Children[i] as ucValueBox;
                            if ((string)vb.Tag == elementTag)
                            {
                                foundVB = vb;
                                break;
                            }
                        }
                        if (foundVB != null)
                            current.Children.Remove(foundVB);
                    }
                }
                if (foundVB != null)
                {
                    foreach (var column in spDigitalView.Children)
                    {
                        if (column is WrapPanel)
                        {
                            WrapPanel current = column as WrapPanel;
                            // The "null" target inserts the box at the front of the first
                            // WrapPanel met.
                            if (elementBeforeTag == "null")
                            {
                                current.Children.Insert(0, foundVB);
                                return;
                            }
                            bool appendHere = false;
                            for (int i = 0; i < current.Children.Count; i++)
                            {
                                ucValueBox vb = current.Children[i] as ucValueBox;
                                if (elementBeforeTag == (string)vb.Tag)
                                {
                                    appendHere = true;
                                    // After a target that is not the panel's last child, the box
                                    // goes right after it; after the last child it is appended via
                                    // appendHere.
                                    if (i < current.Children.Count - 1)
                                    {
                                        current.Children.Insert(i + 1, foundVB);
                                        return;
                                    }
                                }
                            }
                            if (appendHere)
                            {
                                current.Children.Add(foundVB);
                                return;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Starts the background poll for the given channels; with no channels no thread is created
        /// and the field keeps its old value.
        /// </summary>
        void DigitalViewGetData(List<ChannelViewType> channels)
        {
            if (channels.Count == 0)
                return;
            string currentServer = "";
            string connectionParameters = "";
            string connectionParametersTmp = "";
            digitalViewGetDataThread = new System.Threading.Thread(delegate ()
            {
                // lastIds holds one start id per channel, in channel order, all starting at 0.
                List<int> lastIds = new List<int>();
                lastIds.Clear();
                for (int i = 0; i < channels.Count; i++)
                {
                    lastIds.Add(0);
                }
                while (true)
                {
                    try
                    {
                        int lastBackupId = -1;
                        List<List<DB.DataPoint>> measValuesList = null;
                        // The flag is consumed here and cleared before the reload, so a change
                        // raised during this pass is seen on the next pass.
                        if (digitalViewIsChanged)
                        {
                            digitalViewIsChanged = false;

                            lastIds.Clear();
                            for (int i = 0; i < channels.Count; i++)
                            {
                                lastIds.Add(0);
                            }

                            currentServer = "archive";
                            // The connection string comes only from the first channel's serverIp,
                            // so all channels are read through that one server.
                            connectionParameters = DB.GetConnectionString(channels[0].serverIp, mainData);
                            connectionParametersTmp = connectionParameters;
                            if (mainData.roleInSystem == RoleInSystem.Client.ToString())
                            {
                                // A default DateTime as stopJob is read as a job that has not
                                // stopped.
                                if (databaseList[currentDbIndex].jobList[currentJobIndex].stopJob == new DateTime())
                                {
                                    if (channels[0].serverIp == primaryServer)
                                    {
                                        currentServer = primaryServer;    //Idi na Primary Server
                                    }
                                }
                            }
                        }
                        // Ids restart at 0 whenever the connection string differs from the one
                        // last used.
                        if (connectionParameters != connectionParametersTmp)
                        {
                            connectionParametersTmp = connectionParameters;

                            lastIds.Clear();
                            for (int i = 0; i < channels.Count; i++)
                            {
                                lastIds.Add(0);
                            }
                        }
                        // A new DB object is built on every pass around the loop.
                        DB db = new DB(connectionParameters, this.mainData);
                        if (ReadTopIds(db, channels, out List<int> outIds))
                        {
                            // lastBackupId is the highest top id across channels; at 0 or below no
                            // data is read this pass.
                            lastBackupId = GetTheHighestValue(outIds);
                            if (lastBackupId > 0)
                            {
                                bool isOldData;

                                //Get measured values for every channel
                                for (int i = 0; i < outIds.Count; i++)
                                {
                                    // Each start id is one below that channel's top id, floored at
                                    // 0: top ids [120, 95] give lastIds [119, 94] and lastBackupId
                                    // 120.
                                    lastIds[i] = outIds[i] - 1;
                                    if (lastIds[i] < 0)
                                        lastIds[i] = 0;
                                }

                                if (db.ReadDataAllChannelsIndependent(lastIds, channels, showModifiedData, lastBackupId, out isOldData, out measValuesList))
                                {

                                }
                                else
                                    System.Threading.Thread.Sleep(1000);
                            }
                        }
                        else
                        {
                            // The label is a UI element, so it is shown and hidden through the
                            // Dispatcher from this worker thread; it stays visible for the
                            // one-second wait.
                            this.Dispatcher.Invoke(new System.Action(() => { lblConnectingToServer.Visibility = Visibility.Visible; }));
                            Thread.Sleep(1000);
                            this.Dispatcher.Invoke(new System.Action(() => { lblConnectingToServer.Visibility = Visibility.Hidden; }));
                        }
                        //Refresh value boxes
                        RefreshValueBoxes(measValuesList, lastIds, lastBackupId);
                        Thread.Sleep(500);
                        // For a quick job report in digital view, the window closes after the
                        // first completed pass.
                        if (quickJobReport && dataViewerOption == Constants.DIGITALVIEW)
                        {
                            this.Dispatcher.Invoke(new System.Action(() => { Close(); }));
                        }
                    }
                    catch
                    {
                        // Any exception is swallowed and the loop retries after 500 ms, so the
                        // thread never ends on its own.
                        System.Threading.Thread.Sleep(500);
                    }
                }

            });
            // As a background thread it does not keep the process alive after the window closes.
            digitalViewGetDataThread.IsBackground = true;
            digitalViewGetDataThread.Start();
        }
        //Query
        string GetDVQuery(List<ChannelViewType> channels, string databaseName, int firstIndexInGroup, int lastIndexInGroup)
        {
            // Builds a query for the newest row of one table, with Id, DateTime and one column for
            // each channel from firstIndexInGroup to lastIndexInGroup inclusive.
            string query = "";
            string chNames = "";

            for (int i = firstIndexInGroup; i <= lastIndexInGroup; i++)
            {
                // Names go in brackets with any "]" doubled, as T-SQL quoting needs; channels "T1"
                // and "P]2" give ",[T1],[P]]2]".
                chNames += string.Format(",[{0}]", (channels[i].channelName ?? "").Replace("]", "]]"));
            }

            // The table name is taken from the first channel of the range, so every channel in the
            // range is read from that table.
            string dataTable = DB.GetDataTableName(channels[firstIndexInGroup].identifier, channels[firstIndexInGroup].unitConnection);
            query = string.Format("select top 1 Id,DateTime{0} from [{1}].dbo.[{2}] order by id desc", chNames, (databaseName ?? "").Replace("]", "]]"), (dataTable ?? "").Replace("]", "]]"));
            return query;
        }
        /// <summary>
        /// The flag set here is what UpdateDigitalView uses to choose between gauge size and box
        /// size.
        /// </summary>
        public void SetGaugeMode(bool on)
        {
            this.gaugeMode = on;
        }
        /// <summary>
        /// Reapplies current settings to the boxes already built, without recreating them, and then
        /// saves the settings; nothing happens until the view has children.
        /// </summary>
        public void UpdateDigitalView(LDData _ldData)
        {
            if (spDigitalView.Children.Count == 0) return;
            List<ChannelViewType> channels = _ldData.channelList;
            DigitalViewSettingsType settings = _ldData.digitalViewSettings;
            // channels[0] supplies the job name, so the channel list must not be empty here.
            if (string.IsNullOrEmpty(titleFromArguments)) this.Title = _ldData.WindowTitle + " - " + channels[0].jobName; else this.Title = titleFromArguments + " - " + channels[0].jobName;
            if (String.IsNullOrWhiteSpace(titleFromArguments)) lblTitle.Content = _ldData.WindowTitle; else lblTitle.Content = titleFromArguments;
            // The title label height is 1.4 times its font size, so a 20-point title gets a height
            // of 28.
            lblTitle.Height = (int)(_ldData.titleFontSize * 1.4);
            lblTitle.Foreground = new SolidColorBrush(_ldData.titleColor);
            lblTitle.FontSize = _ldData.titleFontSize;
            if (_ldData.showTitle) lblTitle.Visibility = Visibility.Visible; else lblTitle.Visibility = Visibility.Hidden;
            SetBackgroundStyle();
            if (settings.showLabels) lblCurrentDataTime.Visibility = Visibility.Visible; else lblCurrentDataTime.Visibility = Visibility.Hidden;
            lblCurrentDataTime.FontSize = settings.labelsFontSize;
            lblCurrentDataTime.Foreground = new SolidColorBrush(settings.labelsColor);
            int seriesCount = 0;
            foreach (var child in spDigitalView.Children)
            {
                if (child is StackPanel)  //Time panel
                {
                    StackPanel panel = child as StackPanel;
                    // Each successive child of the time panel is 4 points smaller, counting
                    // non-Label children too: 24 gives 24, 20, 16.
                    int nextFont = settings.labelsFontSize;
                    foreach (var item in panel.Children)
                    {
                        if (item is Label) // if there are other controls 
                        {
                            Label lbl = item as Label;
                            lbl.FontSize = nextFont;
                            lbl.Foreground = new SolidColorBrush(settings.labelsColor);
                        }
                        nextFont -= 4;
                    }
                    if (settings.showLabels) panel.Visibility = Visibility.Visible; else panel.Visibility = Visibility.Hidden;
                }
                DataExportOptionsType exportOptions = new DataExportOptionsType(this.mainData);   //Get DigitsPrograms option
                if (child is WrapPanel)
                {
                    WrapPanel wp = child as WrapPanel;
                    if (dataViewerOption == Constants.CHARTVIEW)
                    {
                        // A chart DigitalViewStyle above 1 stacks the boxes vertically.
                        if (_ldData.chartViewSettings.DigitalViewStyle > 1) wp.Orientation = Orientation.Vertical; else wp.Orientation = Orientation.Horizontal;
                    }
                    for (int j = 0; j < wp.Children.Count; j++)
                    {
                        ucValueBox vb = wp.Children[j] as ucValueBox;
                        vb.ValueDecimals(exportOptions.DigitsPrograms);
                        if (dataViewerOption == Constants.CHARTVIEW)
                        {
                            if (ldData.chartViewSettings != null)
                            {
                                if (ldData.chartViewSettings.series != null)
                                {
                                    // seriesCount runs across all panels in display order, so the
                                    // n-th box takes the colour of series n; boxes beyond the
                                    // series count keep their colour.
                                    if (seriesCount < ldData.chartViewSettings.series.Count)
                                    {
                                        vb.ChannelColor(new System.Windows.Media.SolidColorBrush(ldData.chartViewSettings.series[seriesCount].lineColor));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Outside chart view, each box must have a valueBoxes entry with a
                            // matching tag, since the found index is used without a check.
                            int found = settings.valueBoxes.FindIndex(x => x.tag == (string)vb.Tag);
                            vb.ChannelColor(new SolidColorBrush(System.Windows.Media.Color.FromArgb(settings.valueBoxes[found].backgroundColor.A,
                                settings.valueBoxes[found].backgroundColor.R,
                                settings.valueBoxes[found].backgroundColor.G,
                                settings.valueBoxes[found].backgroundColor.B)));
                        }
                        if (_ldData.alarms != null)
                        {
                            int alarmIndex = _ldData.alarms.FindIndex(x => x.tag == (string)vb.Tag);
                            if (alarmIndex != -1)
                            {
                                vb.AlarmSettings(_ldData.alarms[alarmIndex]);
                            }
                        }
                        seriesCount++;
                        // multiSource becomes true once a channel's unitConnection differs from
                        // the non-blank one before it: connections [A, A, B] give true at B.
                        bool multiSource = false;
                        string conn = "";
                        foreach (var ch in _ldData.channelList)
                        {
                            if (!string.IsNullOrWhiteSpace(conn))
                            {
                                if (ch.unitConnection != conn)
                                {
                                    multiSource = true;
                                    break;
                                }
                            }
                            conn = ch.unitConnection;
                        }

                        if (!gaugeMode)
                        {
                            // Sizes below 1 are raised to 1 and written back into the settings, so
                            // SaveSettings stores the clamped value.
                            if (_ldData.digitalViewSettings.boxSize < 1) _ldData.digitalViewSettings.boxSize = 1;
                            vb.InitOrRefreshBox(_ldData.digitalViewSettings.boxSize, gaugeMode, _ldData.digitalViewSettings.boxStyle, multiSource);
                        }
                        else
                        {
                            if (_ldData.digitalViewSettings.gaugeSize < 1) _ldData.digitalViewSettings.gaugeSize = 1;
                            // In gauge mode, gaugeSize replaces boxSize, and the same multiSource
                            // flag is passed.
                            vb.InitOrRefreshBox(_ldData.digitalViewSettings.gaugeSize, gaugeMode, _ldData.digitalViewSettings.boxStyle, multiSource);   //multiSource = I need it, because gauge is changing channel name
                        }
                    }
                }
            }
            SaveSettings();
        }

        /// <summary>
        /// Loads the sound file synchronously and then starts playback, which SoundPlayer.Play runs
        /// without waiting for it to finish.
        /// </summary>
        private void PlaySound(string path)
        {
            System.Media.SoundPlayer player = new System.Media.SoundPlayer();
            player.SoundLocation = path;
            player.Load();
            player.Play();

        }

        #endregion

        #region Chart view functions  

        /// <summary>
        /// Sets up the chart view for the given data, after applying the event-logger and licence
        /// restrictions to the window's ldData.
        /// </summary>
        public void RunChartView(LDData _ldData)
        {
            if (_ldData == null)
                return;
            // An invalid elStatus disables the event-logger menu and hides every event category.
            if (!elStatus.valid)
            {
                cmEventLogger.IsEnabled = false;
                ldData.eventLoggerSettings.HideEvents = true;
                ldData.eventLoggerSettings.HideInfo = true;
                ldData.eventLoggerSettings.HideWarnings = true;
                ldData.eventLoggerSettings.HideAlarms = true;
            }
            eventList.Clear();
            // Adding events stays enabled only when the role is PrimaryServer.
            if (mainData.roleInSystem != RoleInSystem.PrimaryServer.ToString())
            {
                cmAddEvent.IsEnabled = false;
            }

            //Check licence
            bool teStoKljuc = false;

            if (!licStatus.valid)
            {
                // An invalid licence trims ldData.channelList down to its first channel;
                // teStoKljuc is set only if some channel was removed, so the message appears only
                // then.
                while (ldData.channelList.Count > 1)
                {
                    ldData.channelList.RemoveAt(1);
                    teStoKljuc = true;
                }
            }
            if (teStoKljuc) MessageBox.Show(dictionary.Translate("RemovedSomeChannelsBecauseOfDemoMode"), dictionary.Translate("DemoMode"));
            //End check licence

            List<ChannelViewType> channels = _ldData.channelList;
            if (channels == null) return;
            if (channels.Count == 0) return;

            // The chart is rebuilt on every call, but the data thread is started only while
            // chartGetDataThread is null and the alarm sound only while alarmsThread is null, so
            // repeat calls such as those from MoveItemAfter reuse what is already running.
            this.chartIsChanged = true;
            ChartInit(channels);
            UpdateChart(ldData, true);
            UpdateLegend(ldData, chart);
            if (chartGetDataThread == null)
                ChartStartGettingData(channels);
            if (alarmsThread == null)
            {
                AlarmSound();
            }
        }
        #endregion
    }
}

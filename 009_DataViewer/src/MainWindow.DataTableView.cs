/*
 * Builds and refreshes a read-only grid of recorded channel values for the selected database job,
 * and handles sorting the grid, editing values in it and saving the filter choices.
 * RunDataTableView fills the date pickers, filter radio buttons and combo boxes from the job and
 * from ldData.dataTableViewSettings on first use, then calls CreateDataTable. CreateDataTable
 * reads the matching record IDs on the calling thread. It then fills a DataTable on the background
 * task createTable, which also streams each row to the CSV, TXT and clipboard exporters. At the
 * end it hands the table to dgTable on the UI thread, and ChangeDataGridStyle names and styles the
 * columns. A second task in RunDataTableView waits for createTable to finish before it reports
 * over the named pipe and, for a quick job report, closes the window.
 */
using dmslib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using dct;
using System.Data;

namespace DataViewer
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shared by the refresh and apply buttons. Each control is given its starting value before
        /// its change handler is attached, so the handlers, which save settings, do not fire during
        /// setup. Because the checks look for unset values (null, unchecked, -1), the handlers are
        /// attached only on the first run; later runs keep whatever the user has chosen.
        /// </summary>
        private void RunDataTableView()
        {
            // With no channels there is nothing to show, and no createTable task would be created
            // for the waiting task below.
            if (ldData.channelList.Count == 0)
                return;

            SetBackgroundStyle();
            UpdateTitle();

            // Settings that were never loaded are replaced with defaults, so the filter steps
            // below can always read them.
            if (ldData.dataTableViewSettings == null)
            {
                ldData.dataTableViewSettings = new DataTableViewSettings();
                ldData.dataTableViewSettings.recordPeriodFilterIndex = MyGlobals.defaultRecordPeriodFilterIndex;
                ldData.dataTableViewSettings.nrOfRecordsFilterIndex = MyGlobals.defaultNrOfRecordsFilterIndex;
            }

            if (dtpStartTime.Value == null)
            {
                dtpStartTime.Value = databaseList[currentDbIndex].jobList[currentJobIndex].startJob;
                dtpStartTime.ValueChanged += dtpStartTime_ValueChanged;
            }

            if (dtpStopTime.Value == null)
            {
                // A stop time equal to default(DateTime) counts as not set, so the range ends at
                // the current time.
                if (databaseList[currentDbIndex].jobList[currentJobIndex].stopJob != default(DateTime))
                    dtpStopTime.Value = databaseList[currentDbIndex].jobList[currentJobIndex].stopJob;
                else
                    dtpStopTime.Value = DateTime.Now;
                dtpStopTime.ValueChanged += dtpStopTime_ValueChanged;
            }

            if (rbFilter1.IsChecked == false && rbFilter2.IsChecked == false)
            {
                // The stored extendedFilterEnabled flag decides which radio button starts checked:
                // rbFilter2 for record-count filtering, rbFilter1 for period filtering.
                if (ldData.dataTableViewSettings.extendedFilterEnabled)
                    rbFilter2.IsChecked = true;
                else
                    rbFilter1.IsChecked = true;

                rbFilter1.Checked += rbFilter1_Checked;
                rbFilter2.Checked += rbFilter2_Checked;
            }

            if (cbFilter.SelectedIndex == -1)
            {
                // A stored index is used only if it fits the current item list. Otherwise index 8
                // is used if it exists, or else 0. For example, a stored 12 with 10 items selects
                // 8; with 5 items it selects 0.
                if (ldData.dataTableViewSettings.recordPeriodFilterIndex < cbFilter.Items.Count)
                    cbFilter.SelectedIndex = ldData.dataTableViewSettings.recordPeriodFilterIndex;
                else
                {
                    if (cbFilter.Items.Count > 8)
                        cbFilter.SelectedIndex = 8;
                    else
                        cbFilter.SelectedIndex = 0; //No filer
                }
                cbFilter.SelectionChanged += cbFilter_SelectionChanged;
            }

            if (cbNrOfRecords.SelectedIndex == -1)
            {
                if (ldData.dataTableViewSettings.nrOfRecordsFilterIndex < cbNrOfRecords.Items.Count)
                    cbNrOfRecords.SelectedIndex = ldData.dataTableViewSettings.nrOfRecordsFilterIndex;
                else
                    cbNrOfRecords.SelectedIndex = 0; //No filer
                cbNrOfRecords.SelectionChanged += cbNrOfRecords_SelectionChanged;
            }

            Title = dictionary.Translate("WindowTitleDataTableView") + " - " + databaseList[currentDbIndex].jobList[currentJobIndex].name;

            // Returns as soon as the filling task has started, so the table is not complete when
            // the next lines run.
            CreateDataTable(ldData.channelList, showModifiedData);

            // Created unstarted and started at the end of the method. It polls createTable every
            // 10 ms because createTable is only assigned inside CreateDataTable, and that call
            // must come first.
            Task myTask = new Task(() =>
            {
                while (!createTable.IsCompleted)
                {
                    Thread.Sleep(10);
                }

                Process p = Process.GetCurrentProcess();

                // The pipe message is sent only when a settings file path is set. It is the loaded
                // constant followed by this process's ID.
                if (!string.IsNullOrEmpty(currentSettingsFilepath))
                {
                    NamedPipe_SendToDMS(Constants.NP_DATATABLEVIEW_LOADED + p.Id.ToString());
                }

                if (quickJobReport)
                {
                    // This runs off the UI thread, so Close goes through Dispatcher.Invoke after a
                    // 100 ms pause.
                    Thread.Sleep(100);
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Close();
                    }), null);
                }
            });

            myTask.Start();
        }

        /// <summary>
        /// Values are read from the UI controls here, on the calling thread. The work that reads
        /// each row runs later inside createTable and uses only local copies of those values.
        /// </summary>
        private void CreateDataTable(List<ChannelViewType> channelList, bool modifiedData)
        {
            if (channelList.Count == 0)
                return;

            // One DB object made from the selected database's IP serves both the ID query and
            // every value read inside the task.
            string connectionString = DB.GetConnectionString(databaseList[currentDbIndex].ip, mainData);

            DB db = new DB(connectionString, mainData);
            System.Data.DataTable table = new System.Data.DataTable();

            #region dgTable settings

            dgTable.CanUserAddRows = false;
            dgTable.CanUserDeleteRows = false;
            dgTable.CanUserResizeRows = false;
            dgTable.CanUserReorderColumns = false;
            dgTable.IsReadOnly = true;
            dgTable.RowHeaderWidth = 0;
            dgTable.RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.Collapsed;

            // Columns added by name alone are string columns in a DataTable, so every cell,
            // including the ID and the float values, holds text. There is one channel column for
            // each entry in channelList, whether or not it is shown.
            table.Columns.Add("ID");
            table.Columns.Add("Time");

            for (int i = 0; i < channelList.Count; i++)
            {
                table.Columns.Add("channel" + (i + 1).ToString());
            }

            // The IDs all come from the first channel's table. Those IDs are then used to read
            // every channel.
            string tableName = DB.GetDataTableName(channelList[0].identifier, channelList[0].unitConnection);

            List<int> idList = new List<int>();
            RecordFilterType recFilter = cbFilter.SelectedItem as RecordFilterType;

            // When the stop time is not after the start time, idList stays empty and the table is
            // bound with no rows.
            if (dtpStopTime.Value.Value > dtpStartTime.Value.Value)
            {
                // Period filtering (rbFilter1) uses the plain range query when the selected period
                // is all zeros, and passes hours, minutes and seconds otherwise. Count filtering
                // uses NumbersOfRecords at the stored index, which cbNrOfRecords_SelectionChanged
                // keeps in step with the combo box.
                if (rbFilter1.IsChecked == true)
                {
                    if (recFilter.period_sec == 0 && recFilter.period_min == 0 && recFilter.period_hour == 0)
                        idList = db.ReadFilteredIds(tableName, dtpStartTime.Value.Value, dtpStopTime.Value.Value);
                    else
                        idList = db.ReadFilteredIds(tableName, dtpStartTime.Value.Value, dtpStopTime.Value.Value, recFilter.period_hour, recFilter.period_min, recFilter.period_sec);
                }
                else
                    idList = db.ReadFilteredIds(tableName, dtpStartTime.Value.Value, dtpStopTime.Value.Value, NumbersOfRecords[ldData.dataTableViewSettings.nrOfRecordsFilterIndex]);
            }

            // Captured by the task. It is assigned only when k is 0, so every later record is
            // compared with the first record's time.
            DateTime previousDateTime = default(DateTime);

            DataExportOptionsType de = new DataExportOptionsType(mainData);
            // These copies let the background task work without touching WPF controls, which may
            // only be read on their own thread.
            bool rbFilter1IsChecked = rbFilter1.IsChecked.Value;
            DateTime startTime = dtpStartTime.Value.Value, stopTime = dtpStopTime.Value.Value;
            int filterIndex = cbFilter.SelectedIndex;

            // Each row is read, filtered, added to the table and exported in one pass. A row
            // skipped with continue is left out of both the grid and the exports.
            createTable = new Task(() =>
            {

                #endregion
                #region idList && channelList

                int w = 0;
                DataRow row;
                for (int k = 0; k < idList.Count; k++)
                {
                    double days = db.CalcDaysFromReferential(idList[k], tableName);
                    // Record time is the reference date plus a fractional day count. For example,
                    // 1.5 days gives the reference date plus 1 day and 12 hours.
                    DateTime newDateTime = dmslib.Constants.refDateTime.AddDays(days);
                    List<object> dataTableRow = new List<object>();

                    if (stopTime <= startTime)
                        continue;

                    // Progress is reported as a percentage of IDs processed. The report is
                    // marshalled to the grid's dispatcher when the code runs off its thread.
                    if (!dgTable.Dispatcher.CheckAccess())
                        dgTable.Dispatcher.Invoke(new Action(() =>
                        {
                            // With 40 IDs, k = 10 reports 25.
                            CDataLoad.ShowProgress(k * 100 / idList.Count);
                        }));

                    if (k == 0)
                        previousDateTime = newDateTime;
                    else if (rbFilter1IsChecked)
                    {
                        // The time comparisons run only when the selected filter has a nonzero
                        // period. They do not apply under count filtering.
                        if (recFilter.period_min != 0 || recFilter.period_hour != 0 || recFilter.period_sec != 0 || recFilter.period_year != 0 || recFilter.period_year != 0)
                        {
                            // The case is chosen by the combo box index copied before the task
                            // started. Each case skips a record whose chosen time part equals the
                            // first record's. For example, with index 7, a record at 10:45 is
                            // skipped when the first record was at 10:05, because both have hour
                            // 10.
                            switch (filterIndex)
                            {
                                case 1://show second
                                    if (newDateTime.Second == previousDateTime.Second)
                                        continue;
                                    break;
                                case 2://show minute
                                case 3://2 minute
                                case 4://10 minute
                                case 5://30 minute
                                case 6://1/2 hour
                                    switch (recFilter.period_min)
                                    {
                                        case 60:
                                        case 10:
                                        case 5:
                                        case 2:
                                        case 1:
                                            if (newDateTime.Minute == previousDateTime.Minute)
                                                continue;
                                            break;
                                        // For a 30-minute period, a record is skipped only when
                                        // its minute matches the first record's and its hour
                                        // differs.
                                        case 30:
                                            if (newDateTime.Minute == previousDateTime.Minute && newDateTime.Hour != previousDateTime.Hour)
                                                continue;
                                            break;
                                    }
                                    break;
                                case 7://1 hour
                                    if (newDateTime.Hour == previousDateTime.Hour)
                                        continue;
                                    break;
                                case 8://1 day
                                    if (newDateTime.Day == previousDateTime.Day)
                                        continue;
                                    break;
                                case 9://1 week
                                // Week, month and year filters add no comparison here and keep
                                // every ID the query returned.
                                case 10://1 month
                                case 11://1 year
                                    break;
                            }
                        }
                    }
                    {
                        #region Filter2
                        // The unit count picks the layout. Zero units adds no values. One unit
                        // adds a value for each shown channel.
                        switch (ChannelViewType.GetNumberOfUnits(channelList))
                        {
                            case 0:
                                break;
                            case 1:
                                {
                                    #region show channels
                                    int j = 0;
                                    for (int i = 0; i < channelList.Count; i++)
                                    {
                                        if (!channelList[i].show)
                                            continue;

                                        float value = 0;

                                        // Modified data is read by ID alone. Original data is read
                                        // by ID and record time. Binary channels are read as int
                                        // and then stored in the float value.
                                        if (modifiedData)
                                        {
                                            if (channelList[i].isBinary)
                                                value = db.ReadModifiedData<int>(channelList[i].identifier, channelList[i].unitConnection, idList[k]);
                                            else
                                                value = db.ReadModifiedData<float>(channelList[i].identifier, channelList[i].unitConnection, idList[k]);
                                        }
                                        else
                                        {
                                            if (channelList[i].isBinary)
                                                value = (int)db.GetValueOfChannel(idList[k], newDateTime, channelList[i].identifier, channelList[i].unitConnection);
                                            else
                                                value = db.GetValueOfChannel(idList[k], newDateTime, channelList[i].identifier, channelList[i].unitConnection);
                                        }

                                        dataTableRow.Add(value);
                                        j++;
                                    }
                                    #endregion
                                }
                                break;
                            default:
                                #region show unit filter
                                // Walks the channels by index l and steps past hidden ones. After
                                // the first read unitNr is 1, so the inner loop's condition ends
                                // it after one channel. The result is one value per shown channel
                                // in list order, the same as the single-unit case.
                                int up = 0;
                                int l = 0;
                                do
                                {
                                    if (!channelList[l].show)
                                    {
                                        l++;
                                        continue;
                                    }

                                    int unitNr = 0;
                                    #region Show first

                                    do
                                    {
                                        float value = 0;

                                        if (modifiedData)
                                        {
                                            if (channelList[l].isBinary)
                                                value = db.ReadModifiedData<int>(channelList[l].identifier, channelList[l].unitConnection, idList[k]);
                                            else
                                                value = db.ReadModifiedData<float>(channelList[l].identifier, channelList[l].unitConnection, idList[k]);
                                        }
                                        else
                                        {
                                            if (channelList[l].isBinary)
                                                value = (int)db.GetValueOfChannel(idList[k], newDateTime, channelList[l].identifier, channelList[l].unitConnection);
                                            else
                                                value = db.GetValueOfChannel(idList[k], newDateTime, channelList[l].identifier, channelList[l].unitConnection);
                                        }

                                        dataTableRow.Add(value);

                                        l++;
                                        up++;
                                        unitNr++;

                                        // Here continue jumps to the loop condition, which is
                                        // already false because unitNr is 1.
                                        if (channelList.Count != l)
                                            if (!channelList[l].show)
                                                continue;
                                    }
                                    while ((channelList.Count != l) && (unitNr != 1) && (channelList[l].serverIp == channelList[l - 1].serverIp && channelList[l].unitNumber == channelList[l - 1].unitNumber));
                                    #endregion
                                } while (l < channelList.Count);
                                #endregion
                                break;
                        }
                        #endregion

                    }

                    // The values fill the columns after Time in order, so each shown channel lands
                    // in the next column, whatever its position in channelList.
                    row = table.Rows.Add(idList[k], newDateTime);
                    for (int m = 0; m < dataTableRow.Count; m++)
                    {
                        row[m + 2] = dataTableRow[m];
                    }

                    #region Exports

                    // Exports put the ID and time before the values. Floats are written through
                    // ConvertDouble.ToString with 6 as the second argument; other values use
                    // ToString.
                    if (de.exportCSV)
                    {
                        // These inserts change dataTableRow itself, and the later export blocks
                        // read that same list.
                        dataTableRow.Insert(0, idList[k]);
                        dataTableRow.Insert(1, newDateTime);

                        List<string> tempList = new List<string>();
                        for (int i = 0; i < dataTableRow.Count; i++)
                        {
                            if (dataTableRow[i] is float)
                                tempList.Add(ConvertDouble.ToString((float)dataTableRow[i], 6));
                            else
                                tempList.Add(dataTableRow[i].ToString());
                        }
                        ldData.exportCSV.WriteDataRow(tempList.ToArray());
                    }

                    if (de.exportTXT)
                    {
                        dataTableRow.Insert(0, idList[k]);
                        dataTableRow.Insert(1, newDateTime);

                        List<string> tempList = new List<string>();
                        for (int i = 0; i < dataTableRow.Count; i++)
                        {
                            if (dataTableRow[i] is float)
                                tempList.Add(ConvertDouble.ToString((float)dataTableRow[i], 6));
                            else
                                tempList.Add(dataTableRow[i].ToString());
                        }
                        ldData.exportTXT.WriteDataRow(tempList.ToArray());
                    }

                    if (de.copyClipboard)
                    {
                        // Writes one clipboard row as a series of calls: an opening call with
                        // true, then the ID, the time, each value, and a closing call with no
                        // arguments.
                        ldData.copyClipboard.WriteDataRow(true);
                        ldData.copyClipboard.WriteDataRow(idList[k]);
                        ldData.copyClipboard.WriteDataRow(newDateTime);
                        for (int i = 0; i < dataTableRow.Count; i++)
                        {
                            if (dataTableRow[i] is float)
                                ldData.copyClipboard.WriteDataRow(true, ConvertDouble.ToString((float)dataTableRow[i], 6));
                            else
                                ldData.copyClipboard.WriteDataRow(true, dataTableRow[i].ToString());
                        }
                        ldData.copyClipboard.WriteDataRow();
                    }
                    #endregion
                    w++;
                }
                // The finished table replaces the grid's source on the UI thread. Styling runs
                // right after, so the headers and cell styles apply to this table's columns.
                dgTable.Dispatcher.Invoke(new Action(() => { dgTable.ItemsSource = table.DefaultView; ChangeDataGridStyle(); }));
            });

            createTable.Start();

            #endregion
        }

        /// <summary>
        /// Sorts by copying the rows, sorting them in a list, loading them into a clone of the
        /// table and rebinding the grid. Cell values are parsed as doubles, so "10" sorts after "9"
        /// rather than before it. List.Sort is not stable, so rows that compare equal may change
        /// order.
        /// </summary>
        public void SortByValue(DataGrid dataGrid, int columnId, ListSortDirection direction)
        {
            System.Data.DataTable dt = (dataGrid.ItemsSource as DataView).Table;

            var newDataTable = dt.Clone();
            List<DataRow> newDataRows = new List<DataRow>();
            foreach (DataRow row in dt.Rows)
            {
                newDataRows.Add(row);
            }
            newDataRows.Sort(delegate (DataRow r, DataRow r2)
            {

                double v1 = -1, v2 = -1;
                // A DBNull in either row, or text that cannot be parsed, counts as equal. The cast
                // of r2's cell to string works because every column here is a string column.
                if (r[columnId] is DBNull)
                    return 0;
                else if (r2[columnId] is DBNull)
                    return 0;
                else if (ConvertDouble.TryConvertToDouble(r[columnId].ToString(), out v1) && ConvertDouble.TryConvertToDouble((string)r2[columnId], out v2))
                {
                    if (direction == ListSortDirection.Ascending)
                        return v1.CompareTo(v2);
                    else
                        return v2.CompareTo(v1);
                }
                else
                    return 0;
            });
            foreach (DataRow row in newDataRows)
            {
                // ItemArray copies the values into new rows. A DataRow that already belongs to dt
                // cannot be added to another table.
                newDataTable.Rows.Add(row.ItemArray);
            }

            dataGrid.ItemsSource = null;
            dataGrid.ItemsSource = newDataTable.DefaultView;
            dgTable.Columns[columnId].SortDirection = direction;
            dataGrid.Items.Refresh();
            // Rebinding can reset the header texts and styles, so they are applied again.
            ChangeDataGridStyle();
        }

        /// <summary>
        /// The Time column is left to the grid's built-in sorting, found by its translated header
        /// as set in ChangeDataGridStyle. Every other column flips direction: descending becomes
        /// ascending, and anything else, including no direction on the first click, becomes
        /// descending. Setting Handled stops the built-in sort from running after the custom one.
        /// </summary>
        private void dgTable_Sorting(object sender, DataGridSortingEventArgs e)
        {
            if ((string)e.Column.Header != dictionary.Translate("Time"))
            {
                if (e.Column.SortDirection == ListSortDirection.Descending)
                {
                    e.Column.SortDirection = ListSortDirection.Ascending;
                }
                else
                {
                    e.Column.SortDirection = ListSortDirection.Descending;
                }
                for (int i = 0; i < dgTable.Columns.Count; i++)
                {
                    if (e.Column == dgTable.Columns[i])
                    {
                        SortByValue(dgTable, i, e.Column.SortDirection.Value);
                        break;
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Creates new Style objects on every call and assigns them together with the header texts.
        /// The header style is centred with black right and bottom borders; ID, Time and channel
        /// cells are right-aligned.
        /// </summary>
        private void ChangeDataGridStyle()
        {
            DataGrid dataGrid = dgTable;
            List<ChannelViewType> channelList = ldData.channelList;

            Style tS2 = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));
            tS2.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            tS2.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
            tS2.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
            tS2.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(10)));
            tS2.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 1, 1)));
            tS2.Setters.Add(new Setter(Control.BorderBrushProperty, System.Windows.Media.Brushes.Black));
            tS2.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(0, 0, -1, 0)));


            Style tS = new Style();
            tS.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            tS.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Right));
            tS.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(0, 0, -1, -1)));
            tS.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
            tS.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 0, 0)));
            tS.Setters.Add(new Setter(FrameworkElement.MinHeightProperty, 20.0));
            tS.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(10)));

            Style tS1 = new Style();
            tS1.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            tS1.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            tS1.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(0, 0, -1, -1)));
            tS1.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
            tS1.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0, 0, 0, 0)));
            tS1.Setters.Add(new Setter(FrameworkElement.MinHeightProperty, 20.0));
            tS1.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(10)));

            int numberOfUnits = ChannelViewType.GetNumberOfUnits(ldData.channelList);

            for (int i = 0; i < dataGrid.Columns.Count; i++)
            {
                dataGrid.Columns[i].HeaderStyle = tS2;
                if (i == 0)
                {
                    // These header texts must match the translated "Time" check in
                    // dgTable_Sorting.
                    dataGrid.Columns[i].Header = dictionary.Translate("ID");
                    dataGrid.Columns[i].MinWidth = 40;
                    dataGrid.Columns[i].CellStyle = tS;
                }
                else if (i == 1)
                {
                    dataGrid.Columns[i].Header = dictionary.Translate("Time");
                    dataGrid.Columns[i].MinWidth = 120;
                    dataGrid.Columns[i].CellStyle = tS;
                }
                else
                {
                    // Column i shows channel i - 2. With more than one unit, the header starts
                    // with FindTextShort applied to the unit name, then a colon. The channel name
                    // and its unit in brackets go on two lines.
                    if (numberOfUnits > 1)
                        dataGrid.Columns[i].Header = FindTextShort(channelList[i - 2].unitNameUser) + ": " + channelList[i - 2].channelNameUser + Environment.NewLine + " [" + channelList[i - 2].channelUnitNameUser + "]";
                    else
                        dataGrid.Columns[i].Header = channelList[i - 2].channelNameUser + Environment.NewLine + " [" + channelList[i - 2].channelUnitNameUser + "]";
                    dataGrid.Columns[i].CellStyle = tS;
                }
            }
        }


        /// <summary>
        /// True when both values agree to the second, ignoring anything smaller. For example,
        /// 12:00:00.100 and 12:00:00.900 compare equal.
        /// </summary>
        private bool CompareDateTime(DateTime dt1, DateTime dt2)
        {
            if (dt1.Year != dt2.Year)
                return false;
            else if (dt1.Month != dt2.Month)
                return false;
            else if (dt1.Day != dt2.Day)
                return false;
            else if (dt1.Hour != dt2.Hour)
                return false;
            else if (dt1.Minute != dt2.Minute)
                return false;
            else if (dt1.Second != dt2.Second)
                return false;
            return true;
        }


        private void btnDataTableRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Only a job without a stop time moves the stop picker forward. RunDataTableView keeps
            // the current pickers because they are no longer null.
            if (databaseList[currentDbIndex].jobList[currentJobIndex].stopJob == default(DateTime))
                dtpStopTime.Value = DateTime.Now;
            RunDataTableView();
        }

        private void cbNrOfRecords_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Saved at once, so the next CreateDataTable reads the same index for count filtering.
            ldData.dataTableViewSettings.nrOfRecordsFilterIndex = cbNrOfRecords.SelectedIndex;
            SaveSettings();
        }

        private void cbFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ldData.dataTableViewSettings.recordPeriodFilterIndex = cbFilter.SelectedIndex;
            SaveSettings();
        }

        private void dtpStartTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

        }

        private void dtpStopTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

        }

        private void rbFilter2_Checked(object sender, RoutedEventArgs e)
        {
            // Saves only on an actual change of the flag. rbFilter1_Checked does the reverse for
            // period filtering.
            if (!ldData.dataTableViewSettings.extendedFilterEnabled)
            {
                ldData.dataTableViewSettings.extendedFilterEnabled = true;
                SaveSettings();
            }
        }

        private void rbFilter1_Checked(object sender, RoutedEventArgs e)
        {
            if (ldData.dataTableViewSettings.extendedFilterEnabled)
            {
                ldData.dataTableViewSettings.extendedFilterEnabled = false;
                SaveSettings();
            }

        }

        private void BtnDataTableViewApply_Click(object sender, RoutedEventArgs e)
        {
            RunDataTableView();
        }

        private void DataTableViewMouseDown(MouseButtonEventArgs e)
        {
            if (dgTable != null)
            {
                // A left-button press clears the row selection.
                if (e.LeftButton == MouseButtonState.Pressed)
                    dgTable.SelectedIndex = -1;
            }
        }

        private void cmDataTableViewSelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (dgTable != null)
                dgTable.SelectAll();
        }

        private void cmDataTableViewUnselectAll_Click(object sender, RoutedEventArgs e)
        {
            if (dgTable != null)
                dgTable.UnselectAll();
        }

        public void UpdateTitle()
        {
            lblTitle2.Content = ldData.WindowTitle;
            if (ldData.showTitle)
            {
                // Hidden, unlike Collapsed, keeps the label's layout space when the title is
                // turned off.
                lblTitle2.Visibility = Visibility.Visible;
            }
            else
            {
                lblTitle2.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The dialog opens only when the selection includes a channel column (display index 2 or
        /// higher). Display index maps to channel index because column reordering is turned off in
        /// CreateDataTable. The new value is written into the selected cells with
        /// ConvertDouble.ToString and 10 as the second argument. The database is then updated for
        /// every touched channel over the full ID range from the lowest to the highest selected ID.
        /// For example, cells at IDs 5 and 9 in channel A and ID 7 in channel B update both
        /// channels from 5 to 9.
        /// </summary>
        private void cmDataTableViewSetNewValue_Click(object sender, RoutedEventArgs e)
        {
            bool showSetForm = false;
            foreach (DataGridCellInfo dCInfo in dgTable.SelectedCells)
            {
                if (dCInfo.Column.DisplayIndex >= 2)
                {
                    showSetForm = true;
                    break;
                }
            }

            double newValue;
            if (showSetForm && new SetNewValue().ShowWindow(out newValue))
            {
                List<ChannelViewType> tempList = new List<ChannelViewType>();
                int firstRow = -1, lastRow = -1;

                foreach (DataGridCellInfo dCInfo in dgTable.SelectedCells)
                {
                    #region

                    int columnDisplayIndex = dCInfo.Column.DisplayIndex;

                    if (columnDisplayIndex < 2)
                        continue;

                    DataRowView selectedRow = dCInfo.Item as DataRowView;
                    if (selectedRow != null)
                    {
                        DataRow tempRow = selectedRow.Row;
                        tempRow[columnDisplayIndex] = ConvertDouble.ToString(newValue, 10);

                        ChannelViewType currentChannel = ldData.channelList[columnDisplayIndex - 2];
                        // The ID column holds text, so the row ID is parsed from its string.
                        int currentRow = int.Parse((string)selectedRow.Row[0]);
                        if (!tempList.Contains(currentChannel))
                            tempList.Add(currentChannel);

                        if (currentRow < firstRow || firstRow == -1)
                            firstRow = currentRow;
                        if (currentRow > lastRow || lastRow == -1)
                            lastRow = currentRow;
                    }
                    #endregion
                }

                if (tempList.Any() && firstRow != -1 && lastRow != -1)
                {
                    foreach (var currentChannel in tempList)
                    {
                        ModifyData(currentChannel, (float)newValue, firstRow, lastRow);
                    }
                    // Charts are refreshed only when at least one channel was sent to ModifyData.
                    SetVirtualChannels.RefreshChartViews();
                }
            }
        }

        /// <param name="from">id</param>
        /// <param name="to">id</param>
        public static void ModifyData(ChannelViewType channel, float newValue, int from, int to)
        {
            // The column name is the channel name plus "_1". The value's text has commas turned
            // into dots, so a value shown as "1,5" under a comma-decimal culture is sent as "1.5".
            // Any exception is written to debug output and swallowed, so the caller gets no sign
            // that the update failed.
            try
            {
                string tableName = DB.GetDataTableName(channel.identifier, channel.unitConnection);
                string connectionString = $"Server={channel.serverIp}\\{Instance.mainData.SQLServerName};User={Instance.mainData.SQLAdminName};Password={Instance.mainData.SQLAdminPassword};Integrated Security=False";
                DB.UpdateInTable(connectionString, Instance.mainData.SQLDatabaseName, tableName, channel.channelName + "_1", newValue.ToString().Replace(",", "."), from, to);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        private void dgTable_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Keeps the set-value menu item enabled only while a channel cell is selected, using
            // the same column test as the click handler.
            bool hasProcessChannelSelected = false;
            foreach (DataGridCellInfo dCInfo in dgTable.SelectedCells)
            {
                if (dCInfo.Column.DisplayIndex >= 2)
                {
                    hasProcessChannelSelected = true;
                    break;
                }
            }
            cmDataTableViewSetNewValue.IsEnabled = hasProcessChannelSelected;
        }

        /// <summary>
        /// The first entry is the translated "default". The rest are full paths of the files in the
        /// "alarms" folder beside the running assembly. Directory.GetFiles throws if that folder
        /// does not exist.
        /// </summary>
        public static List<string> GetAlarmSounds(LngDictionary dictionary)
        {
            List<string> res = new List<string>();
            string directoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            res.Add(dictionary.Translate("default"));
            string[] audioFiles = Directory.GetFiles(Path.Combine(directoryPath, "alarms"));
            foreach (string filePath in audioFiles) res.Add(filePath);
            return res;
        }
    }
}

/*
 * Hosts one chart and wires its buttons to the PlotViewModel that the Loaded handler takes from
 * DataContext; the view model's chart is placed in the LightningChart host. User actions such as
 * the axis and unit pickers, the cell-data and cycle-summary mode switches, normalization, group
 * statistics settings and zoom reset are forwarded to that view model. Most of them end with
 * ResetSeriesData and ResetZoom, so the series are rebuilt for the new choice and refitted. It
 * also exports: CSV files of per-file Cycle/X/Y columns or of per-group statistics, chart images
 * saved to disk, and a PNG of the whole control placed on the clipboard. The main window drives it
 * through public methods that add or remove file series, apply axis ranges, highlight a series by
 * file name, and save or restore the graph as GraphDetails. Most members read the pvm field, so
 * calling them before Loaded has run with a PlotViewModel in DataContext reaches a null view
 * model.
 */
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using Microsoft.Win32;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using UHPC_Plot.Model;
using UHPC_Plot.UHPC_File;
using UHPC_Plot.UserControls;
using UHPC_Plot.ViewModels;
using System.Windows.Shapes;
using ElvaRo.WPF.Charting.SeriesXY;
using UHPC_Plot.Commands;
using UHPC_Plot.Filters;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UHPC_Plot.Services;

namespace UHPC_Plot
{
    public partial class GraphControl : UserControl
    {
        /// <summary>
        /// Assigned only in UserControl_Loaded, from DataContext; it stays null until then.
        /// ExportGraphDataBtn_Click and DisplayUnitsSelectionView declare a local of the same name
        /// that re-reads DataContext, which hides this field inside those methods.
        /// </summary>
        PlotViewModel pvm;
        /// <summary>
        /// Kept as a field but rebuilt on every CSV export: it is cleared, then gets one
        /// XYFileLists per checked file in UHPCFileList order, so entry i lines up with the i-th
        /// file-name column already written in the header rows.
        /// </summary>
        private List<XYFileLists> ListOfFilesToExportData = new List<XYFileLists>();

        public GraphControl()
        {
            // Creates the elements declared in XAML (LightningChart, the axis and unit buttons,
            // TopPanel, RefreshGrid and the rest) that the handlers below refer to by name.
            InitializeComponent();
        }
        #region Event Handlers
        /// <summary>
        /// Called from the Loaded handler. The Count check keeps a second Loaded event from adding
        /// the same chart again, so the host holds at most the one chart of the current view model.
        /// </summary>
        public void AddPlotModelToGraph()
        {
            if (this.LightningChart.Children.Count == 0)
            {
                this.LightningChart.Children.Add(pvm.PlotModel);
            }
        }
        /// <summary>
        /// Lets the main window ask the view model to recompute, then rebuilds the series and the
        /// unit-button visibility while keeping the current zoom, because resetAxisZoom is passed
        /// as false.
        /// </summary>
        public void UpdatePlot()
        {
            pvm.UpdatePlot();
            RefreshDisplay(false);
        }
        /// <summary>
        /// Y-axis picker. In summary mode the list is built from a CycleSummaryAxisType value,
        /// otherwise from a yDetails value, and its items are re-sorted by their enum descriptions
        /// through CustomDescriptionComparer, which puts "ΔV" first and orders the rest
        /// case-insensitively.
        /// </summary>
        private void yAxis_Click(object sender, RoutedEventArgs e)
        {
            XYSelectionList XYSelectionList;
            if (pvm.Summary) //If Summary, CycleSummaryAxisType
            {
                XYSelectionList = new XYSelectionList(Enums.CycleSummaryAxisType.ChargeCap);
            }
            else
            {
                XYSelectionList = new XYSelectionList(Enums.yDetails.RunTime);
            }

            // Sort the ItemList alphabetically
            XYSelectionList.ItemList = new ObservableCollection<xyAxisListModel>(
                XYSelectionList.ItemList.OrderBy(item => Enums.GetDescriptionFromEnumValue(item.SelectedEnum),
                new CustomDescriptionComparer()));
            // The selection list is the dialog's whole content. It also keeps a reference to the
            // dialog that hosts it, through its diag field.
            ModernDialog diag = new ModernDialog
            {
                Content = XYSelectionList
            };
            diag.Buttons = new Button[] { diag.OkButton, diag.CancelButton };
            XYSelectionList.diag = diag; //Messy

            // Each height is also written to MinHeight and MaxHeight, so the dialog cannot be
            // resized vertically: 675 for the longer summary list, 500 for cell data.
            if (pvm.Summary)
            {
                diag.Height = 675;
                diag.MinHeight = 675;
                diag.MaxHeight = 675;
            }
            else
            {
                diag.Height = 500;
                diag.MinHeight = 500;
                diag.MaxHeight = 500;
            }

            diag.ShowDialog();

            // User pressed ok
            if (diag.DialogResult != null)
            {
                // Only OK with an actual selection changes anything; Cancel, closing the window,
                // or OK with nothing picked leave both the axes and the series as they were.
                if (diag.DialogResult.Value && XYSelectionList.SelectedValue != null)
                {
                    // The prompt needs all of these: the persisted prompt setting is on,
                    // MainWindow has not shown it yet, the graph is in cell-data mode, step
                    // endpoints are connected, and the chosen Y value is CrossCapacity. Because &&
                    // stops at the first false term and the Summary test comes before the cast,
                    // the cast to yDetails is never evaluated in summary mode, where the value is
                    // a CycleSummaryAxisType.
                    if (SettingsModel.LoadedSettings.PromptDisconnectStepEndpointsCC
                    && !MainWindow.INSTANCE.AlreadyShowedPromptDisconnectStepEndpointsCC
                    && !pvm.Summary
                    && ChartSettings.LoadedSettings.ConnectStepsInCellData
                    && (Enums.yDetails)XYSelectionList.SelectedValue == Enums.yDetails.CrossCapacity)
                    {
                        // When the helper returns false, the prompt setting is switched off
                        // through SetPromptDisconnectStepEndpointsCC. When it returns true, only
                        // the MainWindow flag is set, which stops further prompts for as long as
                        // MainWindow.INSTANCE keeps it. CrossCapacity and CrossEnergy share this
                        // setting and flag, so answering one also silences the other.
                        if (!DialogUtils.getModernErrorDialogWithRemindMeAgain("Cross Capacity is best viewed with Step End Points disconnected. This can be done in\r\n" +
                            "Settings -> Chart Settings -> Connect Step Endpoints = false", "Don't remind me again"))
                        {
                            SettingsModel.LoadedSettings.SetPromptDisconnectStepEndpointsCC(false);
                        } 
                        else
                        {
                            MainWindow.INSTANCE.AlreadyShowedPromptDisconnectStepEndpointsCC = true;
                        }
                    }
                    else if (SettingsModel.LoadedSettings.PromptDisconnectStepEndpointsCC
                        && !MainWindow.INSTANCE.AlreadyShowedPromptDisconnectStepEndpointsCC
                        && !pvm.Summary
                        && ChartSettings.LoadedSettings.ConnectStepsInCellData
                        && (Enums.yDetails)XYSelectionList.SelectedValue == Enums.yDetails.CrossEnergy)
                    {
                        // Same handling as the Cross Capacity branch; only the message text
                        // differs.
                        if (!DialogUtils.getModernErrorDialogWithRemindMeAgain("Cross Energy is best viewed with Step End Points disconnected. This can be done in\r\n" +
                            "Settings -> Chart Settings -> Connect Step Endpoints = false", "Don't remind me again"))
                        {
                            SettingsModel.LoadedSettings.SetPromptDisconnectStepEndpointsCC(false);
                        }
                        else
                        {
                            MainWindow.INSTANCE.AlreadyShowedPromptDisconnectStepEndpointsCC = true;
                        }
                    }

                    // The order matters here: the selection is stored first so UpdateYAxis builds
                    // the axis for it, then the series are reloaded for the new Y data, then the
                    // zoom is reset so the new value range is fitted. Unit-button visibility is
                    // refreshed last because it depends on the new axis title and unit.
                    pvm.SelectedYValue = XYSelectionList.SelectedValue;
                    pvm.UpdateYAxis();
                    pvm.ResetSeriesData();
                    pvm.ResetZoom();
                    UpdateAxisVisibility();
                }
            }
        }
        /// <summary>
        /// X-axis picker. It mirrors yAxis_Click but has no Cross Capacity/Energy prompt, and in
        /// cell-data mode the dialog is 475 tall instead of 500.
        /// </summary>
        private void xAxis_Click(object sender, RoutedEventArgs e)
        {
            XYSelectionList XYSelectionList;
            if (pvm.Summary) //If Summary, CycleSummaryAxisType
            {
                XYSelectionList = new XYSelectionList(Enums.CycleSummaryAxisType.ChargeCap);
            }
            else
            {
                XYSelectionList = new XYSelectionList(Enums.xDetails.RunTime);
            }

            // Sort the ItemList alphabetically
            XYSelectionList.ItemList = new ObservableCollection<xyAxisListModel>(
                XYSelectionList.ItemList.OrderBy(item => Enums.GetDescriptionFromEnumValue(item.SelectedEnum),
                new CustomDescriptionComparer()));
            ModernDialog diag = new ModernDialog
            {
                Content = XYSelectionList
            };
            diag.Buttons = new Button[] { diag.OkButton, diag.CancelButton };
            XYSelectionList.diag = diag; //Messy


            if (pvm.Summary)
            {
                diag.Height = 675;
                diag.MinHeight = 675;
                diag.MaxHeight = 675;
            }
            else
            {
                diag.Height = 475;
                diag.MinHeight = 475;
                diag.MaxHeight = 475;
            }

            diag.ShowDialog();

            // User pressed ok
            if (diag.DialogResult != null)
            {
                if (diag.DialogResult.Value && XYSelectionList.SelectedValue != null)
                {
                    // Same order as the Y picker: store the selection, rebuild the axis, reload
                    // the series, refit the zoom, then refresh the unit buttons.
                    pvm.SelectedXValue = XYSelectionList.SelectedValue;
                    pvm.UpdateXAxis();
                    pvm.ResetSeriesData();
                    pvm.ResetZoom();
                    UpdateAxisVisibility();
                    
                }
            }
        }
        /// <summary>
        /// Marking the event handled stops the Checked routed event from bubbling further up to
        /// ancestor elements.
        /// </summary>
        public void CellDataRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            CellDataInit();
            e.Handled = true;
        }
        /// <summary>
        /// A Checked event can arrive before Loaded has set pvm, for example while
        /// InitializeComponent applies an IsChecked set in XAML, so a null pvm makes this a no-op.
        /// Summary is cleared before the view model's CellDataInit runs, and the unit buttons are
        /// updated afterwards to match whatever axes the init leaves.
        /// </summary>
        private void CellDataInit()
        {
            if (pvm != null)
            {
                pvm.Summary = false;
                pvm?.CellDataInit();
                UpdateAxisVisibility();
            }
        }
        public void CycleDataRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            CycleDataInit();
            e.Handled = true;
        }
        /// <summary>
        /// Public so callers outside the control can switch the graph to cycle-summary mode. The
        /// steps mirror CellDataInit, with Summary set to true before the view model's
        /// CycleDataInit.
        /// </summary>
        public void CycleDataInit()
        {
            if (pvm != null)
            {
                pvm.Summary = true;
                pvm?.CycleDataInit();
                UpdateAxisVisibility();
            }
        }
        /// <summary>
        /// Only refits the zoom; the series data is not reloaded.
        /// </summary>
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            pvm.ResetZoom();
        }
        /// <summary>
        /// RefreshGrid is shown while a mouse button is held down on the refresh button and
        /// collapsed again by the MouseUp handler below.
        /// </summary>
        private void RefreshBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            RefreshGrid.Visibility = Visibility.Visible;
        }
        private void RefreshBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            RefreshGrid.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// The filter changes which points make up the series, so the series are rebuilt and the
        /// zoom is left as it is. Before Loaded, pvm is null and the event is ignored.
        /// </summary>
        private void CellDataFilterCB_Checked(object sender, RoutedEventArgs e)
        {
            if (pvm != null)
            {
                pvm.ResetSeriesData();
            }
        }
        /// <summary>
        /// Checking and unchecking group statistics only recompute unit-button visibility in this
        /// control; both handlers share the same body.
        /// </summary>
        private void GroupStatisticsCB_Checked(object sender, RoutedEventArgs e)
        {
            UpdateAxisVisibility();
        }

        private void GroupStatisticsCB_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateAxisVisibility();
        }

        /// <summary>
        /// Opens the configuration window modally over MainWindow, with the current
        /// GroupStatisticsConfig. The returned configuration replaces the stored one only when the
        /// window reports saved; the series are then rebuilt and the zoom reset. Cancelling leaves
        /// everything untouched.
        /// </summary>
        private void GroupStatisticsBtn_Click(object sender, RoutedEventArgs e)
        {
            if (pvm == null)
            {
                return;
            }

            var configDialog = new GroupStatisticsConfiguration(pvm.pVMModel.GroupStatisticsConfig);
            configDialog.Height = 350;
            configDialog.Width = 450;
            configDialog.Owner = MainWindow.INSTANCE;
            configDialog.ShowDialog();

            if(configDialog.saved)
            {
                pvm.pVMModel.GroupStatisticsConfig = configDialog.UpdatedConfiguration;
                pvm.ResetSeriesData();
                pvm.ResetZoom();
            }
        }

        /// <summary>
        /// Steps the group-statistics cycle number up by one. No upper limit is applied here.
        /// GetGroupStatisticsDataForExport reads this number when exporting a box-and-whisker chart
        /// for the selected cycle only.
        /// </summary>
        private void IncrementCycleButton_Click(object sender, RoutedEventArgs e)
        {
            if(pvm == null || pvm.pVMModel.GroupStatisticsConfig == null)
            {
                return;
            }
            pvm.pVMModel.GroupStatisticsConfig.CycleNumber++;
            pvm.ResetZoom();
        }

        private void DecrementCycleButton_Click(object sender, RoutedEventArgs e)
        {
            if (pvm == null || pvm.pVMModel.GroupStatisticsConfig == null)
            {
                return;
            }

            // The lower bound keeps the cycle number at 1 or above: from 1 a click does nothing,
            // and from 2 it goes to 1.
            if(pvm.pVMModel.GroupStatisticsConfig.CycleNumber > 1)
            {
                pvm.pVMModel.GroupStatisticsConfig.CycleNumber--;
                pvm.ResetZoom();
            }            
        }

        /// <summary>
        /// CSV export of the plotted data. In summary mode with group statistics shown, it hands
        /// off to ExportGroupStatisticsData. Otherwise it asks for all or only visible data, then
        /// writes two metadata lines and a row of file names, each followed by ",,," so the name
        /// spans that file's Cycle, X and Y columns, then a header row. Data rows follow with the
        /// files side by side, and shorter files are padded with ",,,". Example: file A with 3
        /// points and file B with 1 point give 3 data rows, where rows 2 and 3 hold only commas in
        /// B's block.
        /// </summary>
        private void ExportGraphDataBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Get reference to current active PlotViewModel
                var pvm = this.DataContext as PlotViewModel;

                // Check if we're exporting group statistics data
                if (pvm != null && pvm.Summary && pvm.pVMModel.ShowGroupStatistics)
                {
                    ExportGroupStatisticsData(pvm);
                    return;
                }

                // Show custom dialog to ask user how much data they want to export
                var buttonLabels = new List<string> { "All Data", "Visible Data", "Cancel" };
                // ShowCustomModernDialog returns the index of the pressed label, so 0 is "All
                // Data" and 1 is "Visible Data". Any other result, including closing the window,
                // ends the export before any file is chosen.
                int buttonNumber = DialogUtils.ShowCustomModernDialog(
                    "How much data would you like to export?",
                    buttonLabels);
                bool OnlyVisibleData;
                if (buttonNumber == 0) // "All Data"
                {
                    OnlyVisibleData = false;
                }
                else if (buttonNumber == 1) // "Visible Data"
                {
                    OnlyVisibleData = true;
                }
                else // "Cancel" or closed dialog
                {
                    return;
                }

                // The save dialog opens at the stored export folder. After OK, the chosen file's
                // folder is written back as the new default, so the next export starts there.
                SaveFileDialog spreadsheetFileDialog = DialogUtils.getSaveFileDialog(
                    GlobalVariables.CSVFilesFilter,
                    "csv",
                    ChartSettings.LoadedSettings.ExportFilesDefaultPath);
                var result = spreadsheetFileDialog.ShowDialog().GetValueOrDefault();
                if (result == true)
                {
                    ChartSettings.LoadedSettings.WriteExportFilesDefaultPath(System.IO.Path.GetDirectoryName(spreadsheetFileDialog.FileName));
                    try
                    {
                        // false for append means an existing file is overwritten. Any failure
                        // inside this inner try, such as the file being held open by another
                        // program, shows the error dialog and is logged.
                        using (StreamWriter sw = new StreamWriter(spreadsheetFileDialog.FileName, false))
                        {
                            sw.WriteLine("Date: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            sw.WriteLine("Version: 2.18.0");
                            // The list still holds the previous export's data, so it is emptied
                            // before this export's files are added.
                            ListOfFilesToExportData.Clear();

                            //Writing all fileNames, each filename gets enough commas to take up 3(Cycle, X, Y) columns
                            foreach (var file in MainWindow.UHPCFileList)
                            {
                                // The same IsChecked filter is used in the name row and the header
                                // loop, so the columns of each file's block line up across the
                                // rows.
                                if (file.IsChecked())
                                {
                                    sw.Write(file.getFileName() + ",,,");
                                }
                            }
                            sw.WriteLine();

                            //Writing headers for each file
                            foreach (var file in MainWindow.UHPCFileList)
                            {
                                if (file.IsChecked()) //If file is Selected
                                {
                                    pvm = this.DataContext as PlotViewModel;
                                    // Every checked file gets the same three headers, taken from
                                    // the current axis titles, with a trailing comma before the
                                    // next block. Data is collected in the same loop, so
                                    // ListOfFilesToExportData follows the header order.
                                    sw.Write("Cycle," + pvm.XAxis + "," + pvm.YAxis + ",");
                                    XYFileLists xylist = GetDataFromCycle(file, pvm, OnlyVisibleData); //Get list of cycle, x, y from 1 file
                                    ListOfFilesToExportData.Add(xylist);
                                }
                            }
                            sw.WriteLine();

                            //Writing Data for each file next to each other
                            int sizeOfLongestDataSet = SizeOfLongestDataSet(); //Gives Max size of longest xyList(or cylcelist)
                            //Need all 3 lists(cycle, x, y) to be the same size in donet, but other columns can be shorter
                            for (int row = 0; row < sizeOfLongestDataSet; row++)
                            {
                                // For each row, one three-column block is written per file, in the
                                // same order as the headers.
                                for (int file = 0; file < ListOfFilesToExportData.Count(); file++)
                                {
                                    //Check if XList has enough rows
                                    if (ListOfFilesToExportData[file].XList.Count > row)
                                    {
                                        // Only XList's length is tested, because GetDataFromCycle
                                        // appends to the cycle, X and Y lists together, so all
                                        // three have the same count.
                                        sw.Write(ListOfFilesToExportData[file].CycleList[row].ToString() 
                                            + "," + ListOfFilesToExportData[file].XList[row].ToString() + "," 
                                            + ListOfFilesToExportData[file].YList[row].ToString() + ",");
                                    }
                                    else
                                    {
                                        sw.Write(",,,"); //Separation for x axis and y axis, another for next file
                                    }
                                }
                                sw.WriteLine();
                            }
                        }
                        // Shown after the using block has closed the writer, so the file is
                        // complete by the time the message appears.
                        ModernDialog diag = new ModernDialog
                        {
                            Content = ("Export complete.")
                        };
                        diag.Buttons = new Button[] { diag.CloseButton };
                        diag.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        ModernDialog diag = new ModernDialog
                        {
                            Content = ("Export Graph Error. Please ensure the destination file is not already opened.")
                        };
                        diag.Buttons = new Button[] { diag.CloseButton };
                        diag.ShowDialog();

                        LogService.WriteToErrorLog(
                                this.GetType().ToString(),
                                nameof(ExportGraphDataBtn_Click),
                                "Export Graph Error",
                                ex.StackTrace
                            );
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the file-writing block, such as in the dialogs or the
                // group hand-off. These are only logged; no message is shown.
                LogService.WriteToErrorLog(
                        this.GetType().ToString(),
                        nameof(ExportGraphDataBtn_Click),
                        ex.Message,
                        ex.StackTrace
                    );
            }
           
        }
        /// <summary>
        /// Builds one file's export columns. It fetches the whole X and Y arrays for the selected
        /// axes, using CycleSummaryAxisType indices in summary mode and xDetails/yDetails indices
        /// otherwise, each looked up from the axis title. It then walks the cycles from
        /// GetParsedCycleString and cuts out each cycle's points with GetCycleData. Each kept point
        /// adds one entry to each of the three returned lists, with the cycle number repeated for
        /// every point. A null file or view model returns three empty lists, so that file's block
        /// is padding only.
        /// </summary>
        private XYFileLists GetDataFromCycle(UHPCFile UHPCFile, PlotViewModel pvm, bool OnlyVisibleData)
        {

            if (UHPCFile == null || pvm == null)
            {
                return new XYFileLists(new List<int>(), new List<double>(), new List<double>());
            }

            List<int> cycleList = new List<int>();
            List<double> xData = pvm.Summary ? pvm.GetxData(true, (int)GlobalVariables.getCycleSummaryEnumValueFromString(pvm.XAxis), UHPCFile)
                : pvm.GetxData(false, (int)GlobalVariables.getxDetailsValue(pvm.XAxis), UHPCFile);

            List<double> yData = pvm.Summary ? pvm.GetyData(true, (int)GlobalVariables.getCycleSummaryEnumValueFromString(pvm.YAxis), UHPCFile)
                : pvm.GetyData(false, (int)GlobalVariables.getyDetailsValue(pvm.YAxis), UHPCFile);

            List<double> xValues = new List<double>();
            List<double> yValues = new List<double>();
            // The cycles visited, and their order, are exactly the ones GetParsedCycleString
            // returns for this file.
            List<int> parsedCycleList = pvm.GetParsedCycleString(UHPCFile);

            // Cycle numbers, used to find the summary data index of each cycle
            List<double> fullCycleList = pvm.GetxData(true, (int)Enums.CycleSummaryAxisType.Cyclenumber, UHPCFile);

            foreach (var cycle in parsedCycleList)
            {
                // Find index in fullCycleList that matches this cycle number
                int dataIndex = pvm.Summary ? fullCycleList.IndexOf(cycle) : cycle - 1;

                // The X and Y extractions differ only in the data array, the unit passed and the
                // sixth argument, which is false for X and true for Y. All other arguments are the
                // same for both.
                List<double> x_axisData = pvm.GetCycleData(
                    dataIndex,
                    xData,
                    pvm.Summary,
                    UHPCFile,
                    pvm.pVMModel.XAxisUnit,
                    false,
                    false,
                    -10,
                    false);

                List<double> y_axisData = pvm.GetCycleData(
                    dataIndex,
                    yData,
                    pvm.Summary,
                    UHPCFile,
                    pvm.pVMModel.YAxisUnit,
                    true,
                    false,
                    -10,
                    false);

                // If the counts differ, the whole cycle is left out of the export and logged. Only
                // matching X/Y pairs are appended, which keeps the three output lists the same
                // length.
                if (x_axisData.Count != y_axisData.Count)
                {
                    LogService.WriteToErrorLog(
                        this.GetType().ToString(),
                        nameof(GetDataFromCycle),
                        "Error fetching data for cycle for file" + UHPCFile.getFileName(),
                        "Xdata Count not equal to Ydata Count for cycle: " + cycle.ToString()
                        );
                }
                else
                {
                    for (int i = 0; i < x_axisData.Count; i++)
                    {
                        // Each test is written as a negated comparison, so a point is kept when it
                        // lies within the current first X and Y axis ranges with the bounds
                        // included. Because any comparison with NaN is false, a NaN coordinate
                        // passes all four tests and the point is kept even when only visible data
                        // is asked for.
                        if (!OnlyVisibleData || 
                            (!(x_axisData[i] < pvm.PlotModel.ViewXY.XAxes[0].Minimum)
                            && !(x_axisData[i] > pvm.PlotModel.ViewXY.XAxes[0].Maximum)
                            && !(y_axisData[i] < pvm.PlotModel.ViewXY.YAxes[0].Minimum)
                            && !(y_axisData[i] > pvm.PlotModel.ViewXY.YAxes[0].Maximum)))
                        {
                            xValues.Add(x_axisData[i]);
                            yValues.Add(y_axisData[i]);
                            cycleList.Add(cycle);
                        }
                    }
                }
            }
            return new XYFileLists(cycleList, xValues, yValues);
        }
        /// <summary>
        /// Returns the largest XList count among the collected files, 0 when none were collected;
        /// the export loop uses it as its row count.
        /// </summary>
        private int SizeOfLongestDataSet()
        {
            int maxSize = 0;
            for (int i = 0; i < ListOfFilesToExportData.Count(); i++)
            {
                int xListSize = ListOfFilesToExportData[i].XList.Count;
                if (xListSize > maxSize)
                {
                    maxSize = xListSize;
                }
            }
            return maxSize;
        }
        /// <summary>
        /// When several graphs are shown, or the SingleGraphOnly setting is on, this graph is
        /// opened in the single-graph panel together with its view model. Otherwise the single
        /// panel is already showing, and the multi-graph button handler is called with null
        /// arguments to go back.
        /// </summary>
        public void ExpandGraphBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!MainWindow.INSTANCE.IsSinglePanel || ChartSettings.LoadedSettings.SingleGraphOnly) //If MultiGraphView
            {
                MainWindow.INSTANCE.ShowSingleGraphPanel(false, this, pvm);
            }
            else
            {
                MainWindow.INSTANCE.MultiGraphViewBtn_Click(null, null);
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Axis-range dialog with Apply to All, Apply and Close. Both apply buttons validate first.
        /// Validation also fills in any bound the user did not check, so the values applied are
        /// always complete. Apply to All passes the control to MainWindow.ApplyAxesPropertiesToAll,
        /// while Apply changes only this graph.
        /// </summary>
        private void SetAxisBtn_Click(object sender, RoutedEventArgs e)
        {
            SetAxesControl setAxesControl = GetAxesToGraphControl();
            ModernDialog diag = new ModernDialog
            {
                Content = setAxesControl
            };
            //Buttons
            List<Button> dialogButtons = new List<Button>();
            dialogButtons.Add(DialogUtils.CreateDialogButton(diag, "Apply to All", false));
            dialogButtons.Add(DialogUtils.CreateDialogButton(diag, "Apply", false));
            dialogButtons.Add(diag.CloseButton);

            dialogButtons[0].Click += (ss, ee) =>
            {
                if(ValidAxesValues(setAxesControl.axesMinMax))
                {
                    MainWindow.ApplyAxesPropertiesToAll(setAxesControl);
                }
            };
            dialogButtons[1].Click += (ss, ee) =>
            {
                if (ValidAxesValues(setAxesControl.axesMinMax))
                {
                    SetAxesToGraphControl(setAxesControl);
                }
            };
            DialogUtils.ShowCustomModernDialog(diag, dialogButtons);
        }
        /// <summary>
        /// Checks if AxesMinMax contains valid values based on the axes type.
        /// </summary>
        private bool ValidAxesValues(AxesMinMax axesMinMax)
        {
            // setMinAndMax fills each unchecked bound from the live axes before the comparison.
            // Example: only Min Y is checked, set to 50, while the Y axis shows 0 to 40; Max Y
            // becomes 40, 50 >= 40 fails, and the Y error is shown.
            setMinAndMax(axesMinMax);
            // Equal bounds are rejected as well as reversed ones. Y is tested before X, so when
            // both are invalid only the Y message appears.
            if (axesMinMax.YAxisMin >= axesMinMax.YAxisMax)
            {
                DialogUtils.showModernErrorDialog("Error: Cannot apply changes. Y-axis minimum should be less than Y-axis maximum.");
                return false;
            }
            if (axesMinMax.XAxisMin >= axesMinMax.XAxisMax)
            {
                DialogUtils.showModernErrorDialog("Error: Cannot apply changes. X-axis minimum should be less than X-axis maximum.");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets min and max of axes if they weren't checked by the user. If they were checked, nothing happens.
        /// </summary>
        private void setMinAndMax(AxesMinMax axesMinMax)
        {
            if (axesMinMax == null) { return; }

            // With no view or axes to read from, unchecked bounds become 0. If a pair is left
            // unchecked in that case, min and max are both 0 and ValidAxesValues then rejects
            // them.
            bool UseZeroAsDefault = false;
            if (pvm.PlotModel.ViewXY == null || pvm.PlotModel.ViewXY.XAxes.Count == 0 || pvm.PlotModel.ViewXY.YAxes.Count == 0)
            {
                UseZeroAsDefault = true;
            }

            if (!axesMinMax.MinXChecked)
            {
                axesMinMax.XAxisMin = UseZeroAsDefault ? 0 : pvm.PlotModel.ViewXY.XAxes[0].Minimum;
            }
            if (!axesMinMax.MaxXChecked)
            {
                axesMinMax.XAxisMax = UseZeroAsDefault ? 0 : pvm.PlotModel.ViewXY.XAxes[0].Maximum;
            }
            if (!axesMinMax.MinYChecked)
            {
                axesMinMax.YAxisMin = UseZeroAsDefault ? 0 : pvm.PlotModel.ViewXY.YAxes[0].Minimum;
            }
            if (!axesMinMax.MaxYChecked)
            {
                axesMinMax.YAxisMax = UseZeroAsDefault ? 0 : pvm.PlotModel.ViewXY.YAxes[0].Maximum;
            }
        }
        /// <summary>
        /// Set axes from an SetAxesControl usercontrol
        /// </summary>
        public void SetAxesToGraphControl(SetAxesControl axesControl)
        {
            // Scale types are set before the ranges are handed to SetAxesFromAxesMinMax, and a
            // logarithmic axis always gets base 10. Unchecked range fields have already been
            // filled by ValidAxesValues when this is reached from the Apply button.
            if (axesControl == null || axesControl.axesMinMax == null) { return; }

            if (axesControl.IsXAxesLogScaled)
            {
                pvm.PlotModel.ViewXY.XAxes[0].ScaleType = ElvaRo.WPF.Charting.ScaleType.Logarithmic;
                pvm.PlotModel.ViewXY.XAxes[0].LogBase = 10;
            }
            else
            {
                pvm.PlotModel.ViewXY.XAxes[0].ScaleType = ElvaRo.WPF.Charting.ScaleType.Linear;
            }
            if (axesControl.IsYAxesLogScaled)
            {
                pvm.PlotModel.ViewXY.YAxes[0].ScaleType = ElvaRo.WPF.Charting.ScaleType.Logarithmic;
                pvm.PlotModel.ViewXY.YAxes[0].LogBase = 10;
            }
            else
            {
                pvm.PlotModel.ViewXY.YAxes[0].ScaleType = ElvaRo.WPF.Charting.ScaleType.Linear;
            }
            pvm.SetAxesFromAxesMinMax(axesControl.axesMinMax);
        }
        /// <summary>
        /// Returns a SetAxesControl usercontrol used in MainWindow.xaml.cs
        /// </summary>
        public SetAxesControl GetAxesToGraphControl()
        {
            // The control is given the stored axesMinMax, the first axes' current limits and their
            // log-scale flags. When the view or either axis list is missing or empty, it gets
            // zeros for the four limits instead.
            if(pvm.PlotModel.ViewXY == null || pvm.PlotModel.ViewXY.XAxes.Count == 0 || pvm.PlotModel.ViewXY.YAxes.Count == 0)
            {
                return new SetAxesControl(pvm.pVMModel.axesMinMax, 
                                     0, 
                                     0,
                                     0,
                                     0,
                                     pvm.PlotModel.ViewXY.XAxes[0].ScaleType == ScaleType.Logarithmic,
                                     pvm.PlotModel.ViewXY.YAxes[0].ScaleType == ScaleType.Logarithmic);
            }
            return new SetAxesControl(pvm.pVMModel.axesMinMax, 
                                     pvm.PlotModel.ViewXY.XAxes[0].Minimum,
                                     pvm.PlotModel.ViewXY.XAxes[0].Maximum, 
                                     pvm.PlotModel.ViewXY.YAxes[0].Minimum,
                                     pvm.PlotModel.ViewXY.YAxes[0].Maximum,
                                     pvm.PlotModel.ViewXY.XAxes[0].ScaleType == ScaleType.Logarithmic,                                    
                                     pvm.PlotModel.ViewXY.YAxes[0].ScaleType == ScaleType.Logarithmic);
        }
        /// <summary>
        /// Get AxesMinMax from PlotViewModel model
        /// </summary>
        public AxesMinMax GetAxesMinMax()
        {
            // Delegates to the view model's own AxesMinMax.
            return pvm.GetAxesMinMax();
        }
        /// <summary>
        /// Both log-scale getters read only the first X or Y axis.
        /// </summary>
        public bool GetIsXAxisLogScaled()
        {
            return pvm.PlotModel.ViewXY.XAxes[0].ScaleType == ScaleType.Logarithmic;
        }
        public bool GetIsYAxisLogScaled()
        {
            return pvm.PlotModel.ViewXY.YAxes[0].ScaleType == ScaleType.Logarithmic;
        }
        /// <summary>
        /// If DataContext is null, pvm stays unset and neither the chart nor its mouse and key
        /// handlers are attached. Hiding ExpandPanel under SingleGraphOnly removes the button that
        /// switches between single and multi-graph views.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                pvm = this.DataContext as PlotViewModel;
                AddPlotModelToGraph();
                AddPlotModelContextMenu();
            }
            if (ChartSettings.LoadedSettings.SingleGraphOnly) //if SingleGraphOnly
            {
                ExpandPanel.Visibility = Visibility.Collapsed;
            }
        }
        private void AddPlotModelContextMenu()
        {
            // Subscribes to the chart's MouseUp for the right-click menu and to its KeyDown for
            // Escape handling.
            pvm.PlotModel.MouseUp += ShowContextMenu;
            pvm.PlotModel.KeyDown += Form_KeyDown;
        }
        /// <summary>
        /// Right-button releases only. A new menu with Reset Zoom and Copy To Clipboard is built on
        /// each click unless the view model's _contextMenu reports it is already open. The menu is
        /// opened directly rather than set as any element's ContextMenu, and each command's
        /// CanExecute and Executed handlers are bound on its own MenuItem.
        /// </summary>
        private void ShowContextMenu(object sender, MouseButtonEventArgs e)
        {
            var mouseEvent = e;
            if (mouseEvent == null || mouseEvent.ChangedButton != MouseButton.Right)
                return;

            if (!pvm._contextMenu.IsOpen)
            {
                {
                    ContextMenu contextMenu = new ContextMenu();
                    //Zoom Enabled
                    CommandBinding resetZoomCommandBinding = new CommandBinding();
                    resetZoomCommandBinding.Command = PlotCommands.ResetZoom;
                    resetZoomCommandBinding.CanExecute += ResetZoom_CanExecute;
                    resetZoomCommandBinding.Executed += ResetZoom_Executed;

                    MenuItem resetZoomMenuItem = new MenuItem();
                    resetZoomMenuItem.Command = PlotCommands.ResetZoom;
                    resetZoomMenuItem.CommandBindings.Add(resetZoomCommandBinding);
                    //Copy To Clipboard Enabled
                    CommandBinding copyToClipBoardCommandBinding = new CommandBinding();
                    copyToClipBoardCommandBinding.Command = PlotCommands.CopyToClipBoard;
                    copyToClipBoardCommandBinding.CanExecute += CopyToClipBoard_CanExecute;
                    copyToClipBoardCommandBinding.Executed += CopyToClipBoard_Executed;
                    MenuItem copyToClipBoardMenuItem = new MenuItem();
                    copyToClipBoardMenuItem.Command = PlotCommands.CopyToClipBoard;
                    copyToClipBoardMenuItem.CommandBindings.Add(copyToClipBoardCommandBinding);

                    contextMenu.Items.Add(resetZoomMenuItem);

                    contextMenu.Items.Add(copyToClipBoardMenuItem);

                    // The menu is placed at the current mouse position measured relative to
                    // MainWindow.INSTANCE.
                    contextMenu.PlacementRectangle = new Rect(Mouse.GetPosition(MainWindow.INSTANCE), new Size());
                    contextMenu.IsOpen = true;
                }
            }
        }
        /// <summary>
        /// Escape cancels a rectangle zoom that is being dragged. Any exception from the chart call
        /// is logged instead of escaping the key handler.
        /// </summary>
        private void Form_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Escape)
                {
                    pvm.PlotModel.ViewXY.CancelRectangleZooming();
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(
                                    this.GetType().ToString(),
                                    nameof(Form_KeyDown),
                                    ex.Message,
                                    ex.StackTrace
                                );
            }
        }
        /// <summary>
        /// Copies the control as a PNG. The buttons and panels that overlay the chart are hidden,
        /// and the axis titles are given their full normalizing text in black with a white shadow
        /// and shown. The whole control is rendered at its actual size and 96 DPI, with width and
        /// height truncated to whole pixels, so 812.6 becomes 812. The overlays and the normal
        /// titles are then restored.
        /// </summary>
        private void CopyToClipBoard_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Hide irrelevant controls
                NormalizeBtn.Visibility = Visibility.Collapsed;
                TopPanel.Visibility = Visibility.Collapsed;
                MousePositionPanel.Visibility = Visibility.Collapsed;
                xAxis.Visibility = Visibility.Collapsed;
                yAxis.Visibility = Visibility.Collapsed;
                xAxisUnit.Visibility = Visibility.Collapsed;
                yAxisUnit.Visibility = Visibility.Collapsed;

                // Set more descriptive axis title
                pvm.PlotModel.ViewXY.XAxes[0].Title.Text = pvm.GetNormalizingString(false, true);
                pvm.PlotModel.ViewXY.YAxes[0].Title.Text = pvm.GetNormalizingString(true, true);
                pvm.PlotModel.ViewXY.XAxes[0].Title.Color = Color.FromArgb(255, 0, 0, 0);
                pvm.PlotModel.ViewXY.XAxes[0].Title.Shadow.DropColor = Color.FromArgb(255, 255, 255, 255);
                pvm.PlotModel.ViewXY.XAxes[0].Title.AllowUserInteraction = false;
                pvm.PlotModel.ViewXY.YAxes[0].Title.AllowUserInteraction = false;
                pvm.PlotModel.ViewXY.YAxes[0].Title.Shadow.DropColor = Color.FromArgb(255, 255, 255, 255);
                pvm.PlotModel.ViewXY.YAxes[0].Title.Color = Color.FromArgb(255, 0, 0, 0);
                pvm.PlotModel.ViewXY.XAxes[0].Title.Visible = true;
                pvm.PlotModel.ViewXY.YAxes[0].Title.Visible = true;

                //Save to clipboard
                RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)this.ActualWidth, (int)this.ActualHeight, 96, 96, PixelFormats.Pbgra32);
                renderTargetBitmap.Render(this);
                PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                pngEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                using (var fileStream = new System.IO.MemoryStream())
                {
                    pngEncoder.Save(fileStream);
                    System.Windows.Clipboard.SetImage(BitmapFrame.Create(fileStream));
                }

                //Resetting to default
                pvm.PlotModel.ViewXY.XAxes[0].Title.Visible = false;
                pvm.PlotModel.ViewXY.YAxes[0].Title.Visible = false;

                //Immediately resetting x,y axis units.  Leaving xAxisUnit hidden because it currently shows easier
                if (!string.IsNullOrEmpty(pvm.pVMModel.XAxisUnit))
                {
                    // The unit buttons are brought back under the same rule UpdateAxisVisibility
                    // uses: shown when a unit is set and that axis is not being normalized on its
                    // own data type. Buttons that fail the rule stay collapsed from the start of
                    // this method.
                    if (pvm.NormalizationSettings.NormalizeXAxis == NormalizationValues.Off ||
                        pvm.NormalizationSettings.XAxisNormalizationDataType != pvm.XAxis)
                    {
                        xAxisUnit.Visibility = Visibility.Visible;
                    }
                }
                if (!string.IsNullOrEmpty(pvm.pVMModel.YAxisUnit))
                {
                    if (pvm.NormalizationSettings.NormalizeYAxis == NormalizationValues.Off ||
                        pvm.NormalizationSettings.YAxisNormalizationDataType != pvm.YAxis)
                    {
                        yAxisUnit.Visibility = Visibility.Visible;
                    }
                }
                xAxis.Visibility = Visibility.Visible;
                yAxis.Visibility = Visibility.Visible;
                NormalizeBtn.Visibility = Visibility.Visible;
                TopPanel.Visibility = Visibility.Visible;
                MousePositionPanel.Visibility = Visibility.Visible;
                // Puts back the titles' normal text and appearance, the same reset exportBtn_Click
                // uses after saving an image.
                pvm.UpdateNormalizingDisplayString();
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(
                                    this.GetType().ToString(),
                                    nameof(CopyToClipBoard_Executed),
                                    ex.Message,
                                    ex.StackTrace
                                );
            }
        }
        /// <summary>
        /// CanExecute starts out false and is set to true when at least one file in UHPCFileList is
        /// checked, so the menu item is disabled when nothing is plotted. Later checked files just
        /// set it again.
        /// </summary>
        private void CopyToClipBoard_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                foreach (var file in MainWindow.UHPCFileList)
                {
                    if (file.IsChecked())
                    {
                        e.CanExecute = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(
                                    this.GetType().ToString(),
                                    nameof(CopyToClipBoard_CanExecute),
                                    ex.Message,
                                    ex.StackTrace
                                );
            }
        }
        /// <summary>
        /// Errors from the zoom reset are logged rather than thrown out of the command.
        /// </summary>
        private void ResetZoom_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                pvm.ResetZoom();
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(
                                    this.GetType().ToString(),
                                    nameof(ResetZoom_Executed),
                                    ex.Message,
                                    ex.StackTrace
                                );
            }
        }
        /// <summary>
        /// Same enabling rule as Copy To Clipboard: enabled once any file is checked.
        /// </summary>
        private void ResetZoom_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                foreach (var file in MainWindow.UHPCFileList)
                {
                    if (file.IsChecked())
                    {
                        e.CanExecute = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(
                                    this.GetType().ToString(),
                                    nameof(ResetZoom_CanExecute),
                                    ex.Message,
                                    ex.StackTrace
                                );
            }
        }
        /// <summary>
        /// Removes several files' series inside one BeginUpdate/EndUpdate pair, so the chart
        /// redraws once. Series are matched by file name. In summary mode with group statistics,
        /// the series are first rebuilt from scratch, and the per-file removals then still run.
        /// </summary>
        public void RemoveBatchSeries(List<UHPCFile> files)
        {
            if(pvm.Summary && pvm.pVMModel.ShowGroupStatistics)
            {
                pvm.ResetSeriesData();
            }

            pvm.PlotModel.BeginUpdate();
            foreach (UHPCFile file in files)
            {
                pvm.RemoveSeries(file.getFileName());
            }

            pvm.PlotModel.EndUpdate();
        }
        /// <summary>
        /// Unlike the batch version, group-statistics summary mode only rebuilds all series and
        /// returns without removing by title.
        /// </summary>
        public void RemoveSeries(string title)
        {
            if (pvm.Summary && pvm.pVMModel.ShowGroupStatistics)
            {
                pvm.ResetSeriesData();
                return;
            }

            pvm.PlotModel.BeginUpdate();
            pvm.RemoveSeries(title);
            pvm.PlotModel.EndUpdate();
        }
        public void RemoveAllGraphsFromGrid()
        {
            // Delegates to the view model.
            pvm.RemoveAllGraphsFromGrid();
        }
        //The main method that is called from the mainwindow's file list.  Adds all the file series data to the plot model.
        public void AddAllFilesToGraph(List<UHPCFile> UHPCFiles)
        {
            // Picks one of three paths. Group statistics in summary mode call
            // AddGroupStatisticsSeriesData, which takes no file list. Plain summary passes
            // CycleSummaryAxisType indices, and cell data passes xDetails/yDetails indices. In
            // each case the index is looked up from the current axis title string.
            if (pvm.Summary && pvm.pVMModel.ShowGroupStatistics)
            {
                pvm.AddGroupStatisticsSeriesData(
                    pvm.Summary,
                    (int)GlobalVariables.getCycleSummaryEnumValueFromString(pvm.XAxis),
                    (int)GlobalVariables.getCycleSummaryEnumValueFromString(pvm.YAxis));
            }
            else if (pvm.Summary)
            {
                pvm.AddBatchSeriesData(
                pvm.Summary,
                (int)GlobalVariables.getCycleSummaryEnumValueFromString(pvm.XAxis),
                (int)GlobalVariables.getCycleSummaryEnumValueFromString(pvm.YAxis),
                UHPCFiles);
            }
            else
            {
                pvm.AddBatchSeriesData(
                pvm.Summary,
                (int)GlobalVariables.getxDetailsValue(pvm.XAxis),
                (int)GlobalVariables.getyDetailsValue(pvm.YAxis),
                UHPCFiles);
            }
        }
        /// <summary>
        /// Opens the Y unit picker; xAxisUnit_Click below does the same for X.
        /// </summary>
        private void yAxisUnit_Click(object sender, RoutedEventArgs e)
        {
            DisplayUnitsSelectionView(false);
        }

        /// <summary>
        /// Displays either the xAxis or yAxis Units SelectionListView.
        /// </summary>
        /// <param name="isXAxis"></param>
        private void DisplayUnitsSelectionView(bool isXAxis)
        {
            // Get reference to current active PlotViewModel
            var pvm = this.DataContext as UHPC_Plot.ViewModels.PlotViewModel;

            //Get SelectionList based on specified axis
            var xySelectionList = pvm.GetSelectionList(isXAxis ? pvm.XAxis : pvm.YAxis);

            // The unit list is chosen by the current axis title. A null or empty list opens no
            // dialog and leaves the unit unchanged.
            if(xySelectionList == null || xySelectionList.ItemList.Count == 0)
            {
                return;
            }

            ModernDialog diag = new ModernDialog
            {
                Content = xySelectionList
            };
            diag.Buttons = new Button[] { diag.OkButton, diag.CancelButton };
            xySelectionList.diag = diag;

            diag.ShowDialog();

            // Update Units
            if (diag.DialogResult != null)
            {
                // On OK with nothing selected, the first item is used. That item exists because of
                // the empty-list check above. The unit is stored as the enum's description text,
                // then the series are rebuilt while the zoom is kept.
                if (diag.DialogResult.Value )
                {
                    if (isXAxis)
                    {
                        pvm.pVMModel.XAxisUnit = Enums.GetDescriptionFromEnumValue(
                            xySelectionList.SelectedValue == null ? xySelectionList.ItemList[0].SelectedEnum : xySelectionList.SelectedValue);
                    }
                    else
                    {
                        pvm.pVMModel.YAxisUnit = Enums.GetDescriptionFromEnumValue(
                            xySelectionList.SelectedValue == null ? xySelectionList.ItemList[0].SelectedEnum : xySelectionList.SelectedValue);
                    }
                    pvm.ResetSeriesData();
                }
            }
        }
        private void xAxisUnit_Click(object sender, RoutedEventArgs e)
        {
            // Same dialog with isXAxis true, so the X axis title picks the list and XAxisUnit
            // receives the result.
            DisplayUnitsSelectionView(true);
        }
        /// <summary>
        /// Rebuilds the series, refits the zoom only when asked, and always refreshes the unit
        /// buttons afterwards.
        /// </summary>
        private void RefreshDisplay(bool resetAxisZoom)
        {
            pvm.ResetSeriesData();

            if (resetAxisZoom)
            {
                pvm.ResetZoom();
            }

            UpdateAxisVisibility();
        }

        /// <summary>
        /// A unit button is shown only when its axis has a non-empty unit and that axis is not
        /// normalized on its own data type, meaning normalization is Off or is set for a different
        /// data type. Example: with a Y unit set, NormalizeYAxis on and YAxisNormalizationDataType
        /// equal to the current YAxis title, the Y unit button is collapsed. An empty unit always
        /// collapses the button.
        /// </summary>
        private void UpdateAxisVisibility()
        {
            if (pvm == null || pvm.pVMModel == null) { return; }

            if (!string.IsNullOrEmpty(pvm.pVMModel.XAxisUnit))
            {
                if (pvm.NormalizationSettings.NormalizeXAxis == NormalizationValues.Off ||
                    pvm.NormalizationSettings.XAxisNormalizationDataType != pvm.XAxis)
                {
                    xAxisUnit.Visibility = Visibility.Visible;
                }
                else
                {
                    xAxisUnit.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                xAxisUnit.Visibility = Visibility.Collapsed;
            }
            if (!string.IsNullOrEmpty(pvm.pVMModel.YAxisUnit))
            {
                if (pvm.NormalizationSettings.NormalizeYAxis == NormalizationValues.Off ||
                    pvm.NormalizationSettings.YAxisNormalizationDataType != pvm.YAxis)
                {
                    yAxisUnit.Visibility = Visibility.Visible;
                }
                else
                {
                    yAxisUnit.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                yAxisUnit.Visibility = Visibility.Collapsed;
            }
        }
        public GraphDetails GetAsGraphDetails()
        {
            try
            {
                // Axis choices are stored as description strings, and the last argument records
                // cell-data mode as !Summary. If pvm is null, the !pvm.Summary argument throws;
                // the catch logs it and the method returns null.
                GraphDetails graphDetails = new GraphDetails(
                    Enums.GetDescriptionFromEnumValue(pvm?.SelectedXValue),
                    pvm?.pVMModel?.XAxisUnit,
                    Enums.GetDescriptionFromEnumValue(pvm?.SelectedYValue),
                    pvm?.pVMModel.YAxisUnit,
                    !pvm.Summary);

                // Only the flags for the active mode are filled: charge, discharge and rest for
                // cell data, the group-statistics flag for summary data.
                if (!pvm.Summary) //Cell data
                {
                    graphDetails.ShowCellDataCharge = pvm.pVMModel.ShowCharge;
                    graphDetails.ShowCellDataDischarge = pvm.pVMModel.ShowDisCharge;
                    graphDetails.ShowCellDataOCV = pvm.pVMModel.ShowRest;
                }
                else //Cycle Summary Data
                {
                    graphDetails.ShowGroupStatistics = pvm.pVMModel.ShowGroupStatistics;
                }

                // Add the normalization data
                graphDetails.NormalizationSettings = pvm.NormalizationSettings.Copy();

                // The returned object carries its own copy of the normalization settings, produced
                // by Copy().
                return graphDetails;
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(
                    this.GetType().ToString(),
                    nameof(GetAsGraphDetails),
                    ex.Message,
                    ex.StackTrace
                );
                return null;
            }
        }
        /// <summary>
        /// Restores a graph from GraphDetails, the reverse of GetAsGraphDetails. Axis enums are
        /// parsed back from their description strings, titles are rebuilt from them, and units,
        /// display flags and a copy of the normalization settings are applied. It ends with a full
        /// refresh and zoom reset. A null pvm returns at once, and any exception is logged.
        /// </summary>
        public void SetFromGraphDetails(GraphDetails graphDetails)
        {
            try
            {
                if (pvm == null)
                {
                    return;
                }
                // Summary is set first because the branch taken below, and both title helpers,
                // depend on it.
                pvm.Summary = !graphDetails.IsCellData;
                if (!pvm.Summary) //Cell data
                {
                    pvm.SelectedXValue = Enums.GetEnumValueFromDescription<Enums.xDetails>(graphDetails.XAxis);
                    pvm.SelectedYValue = Enums.GetEnumValueFromDescription<Enums.yDetails>(graphDetails.YAxis);
                    pvm.XAxis = UHPCFile.getXAxisTitle(pvm.Summary, (Enums.xDetails)pvm.SelectedXValue);
                    pvm.YAxis = UHPCFile.yAxisTitle(pvm.Summary, (Enums.yDetails)pvm.SelectedYValue);
                    pvm.pVMModel.XAxisUnit = graphDetails.XAxisUnit;
                    pvm.pVMModel.YAxisUnit = graphDetails.YAxisUnit;

                    // A SelectedCellDataType other than NONE overrides the three stored flags.
                    // Charge and Discharge show only that half, while Both turns on charge,
                    // discharge and rest. A value matching no case leaves the flags as they were.
                    if (graphDetails.SelectedCellDataType != Enums.CellDataType.NONE)
                    {
                        switch (graphDetails.SelectedCellDataType)
                        {
                            case 
                                Enums.CellDataType.Charge:
                                pvm.pVMModel.ShowCharge = true;
                                pvm.pVMModel.ShowDisCharge = false;
                                pvm.pVMModel.ShowRest = false;
                                break;
                            case 
                                Enums.CellDataType.Discharge:
                                pvm.pVMModel.ShowCharge = false;
                                pvm.pVMModel.ShowDisCharge = true;
                                pvm.pVMModel.ShowRest = false;
                                break;
                            case 
                                Enums.CellDataType.Both:
                                pvm.pVMModel.ShowCharge = true;
                                pvm.pVMModel.ShowDisCharge = true;
                                pvm.pVMModel.ShowRest = true;
                                break;
                        }
                    }
                    else
                    {
                        // With NONE, the three individual flags saved in GraphDetails are used as
                        // they are.
                        pvm.pVMModel.ShowCharge = graphDetails.ShowCellDataCharge;
                        pvm.pVMModel.ShowDisCharge = graphDetails.ShowCellDataDischarge;
                        pvm.pVMModel.ShowRest = graphDetails.ShowCellDataOCV;
                    }

                    pvm.NormalizationSettings = graphDetails.NormalizationSettings.Copy();
                }
                else
                {
                    pvm.SelectedXValue = Enums.GetEnumValueFromDescription<Enums.CycleSummaryAxisType>(graphDetails.XAxis);
                    pvm.SelectedYValue = Enums.GetEnumValueFromDescription<Enums.CycleSummaryAxisType>(graphDetails.YAxis);
                    // In Summary mode the values are CycleSummaryAxisType and are cast to the
                    // xDetails/yDetails that the title helpers take; it is the Summary flag that selects summary
                    // titles.
                    pvm.XAxis = UHPCFile.getXAxisTitle(pvm.Summary, (Enums.xDetails)pvm.SelectedXValue);
                    pvm.YAxis = UHPCFile.yAxisTitle(pvm.Summary, (Enums.yDetails)pvm.SelectedYValue);
                    pvm.pVMModel.XAxisUnit = graphDetails.XAxisUnit;
                    pvm.pVMModel.YAxisUnit = graphDetails.YAxisUnit;
                    pvm.pVMModel.ShowGroupStatistics = graphDetails.ShowGroupStatistics;
                    pvm.NormalizationSettings = graphDetails.NormalizationSettings.Copy();
                    pvm.ResetSeriesData();
                }
                // Rebuilds the series, resets the zoom and refreshes the unit buttons. In summary
                // mode the series were already reset once in the branch above.
                RefreshDisplay(true);
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(
                    this.GetType().ToString(),
                    nameof(SetFromGraphDetails),
                    "Exception occured. Error Message: " + ex.Message,
                    ex.StackTrace
                );
            }
        }
        /// <summary>
        /// Only replaces the settings with a copy. No series are rebuilt here, so the change shows
        /// after the next refresh.
        /// </summary>
        public void LoadNormalizationData(NormalizationConfigurationModel normalizationSettings)
        {
            // Must have a reference to the pvm to set the normalization data
            if(pvm == null || normalizationSettings == null)
            {
                return;
            }

            pvm.NormalizationSettings = normalizationSettings.Copy();
        }

        public void NoAlpha_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // The pasted object is taken as a string.
            string text = e.DataObject.GetData(typeof(string)).ToString();

            // RegEx pattern for safety
            System.Text.RegularExpressions.Regex rx = 
                new System.Text.RegularExpressions.Regex("[^0-9]+");

            // The paste is cancelled when the text contains any character other than 0-9. "123" is
            // accepted, while "12.5", "-3" and " 7" are rejected. An empty string has no match, so
            // it is accepted.
            if (rx.IsMatch(text)) { e.CancelCommand(); }
        }
        #endregion

        /// <summary>
        /// Saves the chart as an image file. The offered file name is the view model's UHPCFile
        /// name followed by "PlotImage". During the save, the axis titles get their descriptive
        /// text in black and are shown, and the chart background is set to solid white. Afterwards
        /// the titles are hidden again and reset through UpdateNormalizingDisplayString.
        /// </summary>
        private void exportBtn_Click(object sender, RoutedEventArgs e)
        {
            // Get a save to file location
            var spreadsheetFileDialog = DialogUtils.getSaveFileDialog(
                "PNG (*.png)|*.png|BMP (*.bmp)|*.bmp|SVG (*.svg)|*.svg|JPG (*.jpg)|*.jpg|TIF (*.tif)|*.tif|GIF (*.gif)|*.gif",
                ".png",
                ChartSettings.LoadedSettings.ExportFilesDefaultPath);
            spreadsheetFileDialog.FileName = pvm.UHPCFile.getFileName() + "PlotImage";
            spreadsheetFileDialog.RestoreDirectory = true;
            string savePath = "";
            var result = spreadsheetFileDialog.ShowDialog().GetValueOrDefault();
            if (result == true)
            {
                // Remembers the chosen folder as the default for later exports.
                ChartSettings.LoadedSettings.WriteExportFilesDefaultPath(System.IO.Path.GetDirectoryName(spreadsheetFileDialog.FileName));
                savePath = spreadsheetFileDialog.FileName;
                // Export the image
                pvm.PlotModel.BeginUpdate();
                //Need to update panel to render true colors and more descriptive axis titles
                AxisX xAxis = pvm.PlotModel.ViewXY.XAxes[0];
                AxisY yAxis = pvm.PlotModel.ViewXY.YAxes[0];
                xAxis.Title.Text = pvm.GetNormalizingString(false, true);
                yAxis.Title.Text = pvm.GetNormalizingString(true, true);

                pvm.PlotModel.ViewXY.XAxes[0].Title.Visible = true;
                pvm.PlotModel.ViewXY.YAxes[0].Title.Visible = true;
                pvm.PlotModel.ViewXY.XAxes[0].Title.Color = Color.FromArgb(255, 0, 0, 0);
                pvm.PlotModel.ViewXY.XAxes[0].Title.Shadow.DropColor = Color.FromArgb(255, 255, 255, 255);
                pvm.PlotModel.ViewXY.XAxes[0].Title.AllowUserInteraction = false;
                pvm.PlotModel.ViewXY.YAxes[0].Title.AllowUserInteraction = false;
                pvm.PlotModel.ViewXY.YAxes[0].Title.Shadow.DropColor = Color.FromArgb(255, 255, 255, 255);
                pvm.PlotModel.ViewXY.YAxes[0].Title.Color = Color.FromArgb(255, 0, 0, 0);

                // Color and GradientColor are both white and GradientFill is Solid, giving a plain
                // white background in the saved image.
                pvm.PlotModel.ChartBackground.Color = Color.FromArgb(255, 255, 255, 255);
                pvm.PlotModel.ChartBackground.GradientFill = GradientFill.Solid;
                pvm.PlotModel.ChartBackground.GradientColor = Color.FromArgb(255, 255, 255, 255);

                // The title and background changes are made between BeginUpdate and EndUpdate, so
                // they are applied together before SaveToFile writes the file.
                pvm.PlotModel.EndUpdate();
                //Save the Chart data
                pvm.PlotModel.SaveToFile(savePath);

                //Resetting to default
                pvm.PlotModel.ViewXY.XAxes[0].Title.Visible = false;
                pvm.PlotModel.ViewXY.YAxes[0].Title.Visible = false;
                pvm.UpdateNormalizingDisplayString(); //This will also reset Title colors
            }
        }

        /// <summary>
        /// Opens the normalization window modally with the current settings, the selected axis
        /// values, the mode and the group-statistics flag. Only a saved result replaces the
        /// settings, followed by a full refresh with zoom reset.
        /// </summary>
        private void NormalizeBtn_Click(object sender, RoutedEventArgs e)
        {
            var normalizationConfig = new NormalizationConfiguration(
                pvm.NormalizationSettings, pvm.SelectedXValue, pvm.SelectedYValue, pvm.Summary, pvm.pVMModel.ShowGroupStatistics);
            normalizationConfig.Height = 425;
            normalizationConfig.Width = 550;
            normalizationConfig.Owner = MainWindow.INSTANCE;
            normalizationConfig.ShowDialog();
            if(normalizationConfig.saved)
            {
                pvm.NormalizationSettings = normalizationConfig.normalizationConfiguration;
                RefreshDisplay(true);
            }
        }

        /// <summary>
        /// Sets highlight of series to true
        /// </summary>
        /// <param name="filename"></param>
        internal void Highlight(string filename)
        {
            // As fllename is null when mouse is moved out of the views, when filename is null we can simply return
            if (String.IsNullOrEmpty(filename))
            {
                // Returns before HideHoverOver or the context menu are touched, so a null or empty
                // name changes nothing.
                return;
            }

            // Sets the HideHoverOver variable to true, this will make sure that when hovering over another LineSeries, the AddToolTip method won't be called
            // (The LineSeries is already highlighted at that point, we don't need the method to be called)
            pvm.HideHoverOver = true;

            // Sets the contextmenu to null, we don't want the contextmenu to be triggered
            pvm.contextMenu = null;

            // BeginUpdate and Endupdate makes sure NO seperate call is made to the renderer, but when we've cleared the state of everything we call render once to render the single frame with redraw
            pvm.PlotModel.BeginUpdate();

            // Loop over all the series
            for (int i = 0; i < pvm.PlotModel.ViewXY.FreeformPointLineSeries.Count; i++)
            {
                // Every FreeformPointLineSeries whose title text equals the file name is
                // highlighted, so all series titled with that file light up together. Series
                // without a title are skipped, and no other series' highlight is changed.
                var seriesXY = pvm.PlotModel.ViewXY.FreeformPointLineSeries[i];

                // Check if it's the series we're hovering over by checking it's name property
                if (seriesXY.Title != null && filename.Equals(seriesXY.Title.Text))
                {
                    // Highlight
                    seriesXY.SetHighlight();
                }
            }

            //Close the plotmodel and call Render
            pvm.PlotModel.EndUpdate();
        }

        /// <summary>
        /// Removes highlight of series
        /// </summary>
        /// <param name="filename"></param>
        internal void RemoveHighlight(string filename)
        {
            // As fileName is null when mouse is moved out of the views, when filename is null we can simply return
            if (String.IsNullOrEmpty(filename))
            {
                // Returning here also leaves HideHoverOver as Highlight set it; it is cleared only
                // at the end of this method.
                return;
            }

            // BeginUpdate and Endupdate makes sure NO seperate call is made to the renderer, but when we've cleared the state of everything we call render once to render the single frame with redraw.
            pvm.PlotModel.BeginUpdate();

            // Loop over all the series
            for (int i = 0; i < pvm.PlotModel.ViewXY.FreeformPointLineSeries.Count; i++)
            {
                var seriesXY = pvm.PlotModel.ViewXY.FreeformPointLineSeries[i];

                //Check if it's the series we're hovering over by checking it's name property
                if (seriesXY.Title != null && filename.Equals(seriesXY.Title.Text))
                {
                    // Clears the highlight on every series titled with this file name.
                    seriesXY.RemoveHighlight();
                }
            }
            // Close the plotmodel and call Rerender
            pvm.PlotModel.EndUpdate();

            // Allow LineSeries to remember screen position
            pvm.HideHoverOver = false;
        }
        
        /// <summary>
        /// Group-statistics CSV export. Box-and-whisker charts ask which cycles to export, while
        /// the other analysis types ask how much data. The first choice sets exportAllCycles and
        /// leaves OnlyVisibleData false, so box-and-whisker exports are never limited to the
        /// visible area. The second sets OnlyVisibleData and leaves exportAllCycles false, which is
        /// read only for box-and-whisker. The file then has three metadata lines, a blank line, a
        /// row of group names, a header row and data rows, with the groups side by side.
        /// </summary>
        private void ExportGroupStatisticsData(PlotViewModel pvm)
        {
            try
            {
                bool exportAllCycles = false;
                bool OnlyVisibleData = false;
                
                // Box & whisker analysis asks which cycles to export instead of how much data
                bool isBoxWhisker = pvm.pVMModel.GroupStatisticsConfig.AnalysisType == 
                    GroupStatisticsAnalysisType.BOX_AND_WHISKER;

                if (isBoxWhisker)
                {
                    var cycleLabels = new List<string> { "All Cycles", "Selected Cycle", "Cancel" };
                    int cycleChoice = DialogUtils.ShowCustomModernDialog(
                        "Which cycles would you like to export?",
                        cycleLabels);
                    if (cycleChoice == 0) // "All Cycles"
                    {
                        exportAllCycles = true;
                    }
                    else if (cycleChoice == 1) // "Selected Cycle"
                    {
                        exportAllCycles = false;
                    }
                    else // "Cancel" or closed dialog
                    {
                        return;
                    }
                } 
                else
                {
                    var dataLabels = new List<string> { "All Data", "Visible Data", "Cancel" };
                    int dataChoice = DialogUtils.ShowCustomModernDialog(
                        "How much data would you like to export?",
                        dataLabels);

                    if (dataChoice == 0) // "All Data"
                    {
                        OnlyVisibleData = false;
                    }
                    else if (dataChoice == 1) // "Visible Data"
                    {
                        OnlyVisibleData = true;
                    }
                    else // "Cancel" or closed dialog
                    {
                        return;
                    }
                }

                SaveFileDialog spreadsheetFileDialog = DialogUtils.getSaveFileDialog(
                    GlobalVariables.CSVFilesFilter,
                    "csv",
                    ChartSettings.LoadedSettings.ExportFilesDefaultPath);
                var result = spreadsheetFileDialog.ShowDialog().GetValueOrDefault();
                
                if (result == true)
                {
                    ChartSettings.LoadedSettings.WriteExportFilesDefaultPath(System.IO.Path.GetDirectoryName(spreadsheetFileDialog.FileName));
                    try
                    {
                        using (StreamWriter sw = new StreamWriter(spreadsheetFileDialog.FileName, false))
                        {
                            // Write header
                            sw.WriteLine("Date: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            sw.WriteLine("Version: 2.18.0");
                            sw.WriteLine("Group Statistics Export");
                            sw.WriteLine();

                            // Get group statistics data from the graph
                            var exportData = GetGroupStatisticsDataForExport(pvm, exportAllCycles, OnlyVisibleData);
                            
                            // Returning inside the using still closes the writer, so the file is
                            // left with just the three metadata lines and the blank line when no
                            // group has data.
                            if (exportData.Count == 0)
                            {
                                ModernDialog noDataDiag = new ModernDialog
                                {
                                    Content = "No group data to export. Please ensure files are checked and groups are configured."
                                };
                                noDataDiag.Buttons = new Button[] { noDataDiag.CloseButton };
                                noDataDiag.ShowDialog();
                                return;
                            }

                            // Write group names header
                            foreach (var groupData in exportData)
                            {
                                // Each group name is followed by as many commas as its block has
                                // columns: six for Cycle, Min, Q1, Median, Q3 and Max, or four for
                                // Cycle, Low, center trace and High. Each name then sits above its
                                // own block.
                                sw.Write(groupData.GroupName + (isBoxWhisker ? ",,,,,," : ",,,,"));
                            }
                            sw.WriteLine();

                            // Write column headers
                            foreach (var groupData in exportData)
                            {
                                if (isBoxWhisker)
                                {
                                    sw.Write("Cycle," + pvm.YAxis + " (Min)," + pvm.YAxis + " (Q1)," + 
                                             pvm.YAxis + " (Median)," + pvm.YAxis + " (Q3)," + 
                                             pvm.YAxis + " (Max),");
                                }
                                else
                                {
                                    // The center column is labelled "Median" when the configured
                                    // trace is MEDIAN and "Mean" for any other trace.
                                    string traceType = pvm.pVMModel.GroupStatisticsConfig.Trace == GroupStatisticsTrace.MEDIAN ? "Median" : "Mean";
                                    sw.Write("Cycle," + pvm.YAxis + " (Low)," + pvm.YAxis + " (" + traceType + ")," + 
                                             pvm.YAxis + " (High),");
                                }
                            }
                            sw.WriteLine();

                            // Write data rows
                            int maxRows = exportData.Max(g => g.CycleList.Count);
                            // Max over the groups' point counts cannot see an empty list here,
                            // because the empty case returned above. Shorter groups are padded
                            // with commas so later groups keep their column positions.
                            for (int row = 0; row < maxRows; row++)
                            {
                                foreach (var groupData in exportData)
                                {
                                    if (row < groupData.CycleList.Count)
                                    {
                                        if (isBoxWhisker)
                                        {
                                            // Box columns in header order: YLowList is the
                                            // minimum, YQ1List the first quartile, YCenterList the
                                            // median, YQ3List the third quartile and YHighList the
                                            // maximum.
                                            sw.Write(groupData.CycleList[row].ToString() + "," +
                                                    groupData.YLowList[row].ToString() + "," +
                                                    groupData.YQ1List[row].ToString() + "," +
                                                    groupData.YCenterList[row].ToString() + "," +
                                                    groupData.YQ3List[row].ToString() + "," +
                                                    groupData.YHighList[row].ToString() + ",");
                                        }
                                        else
                                        {
                                            sw.Write(groupData.CycleList[row].ToString() + "," +
                                                    groupData.YLowList[row].ToString() + "," +
                                                    groupData.YCenterList[row].ToString() + "," +
                                                    groupData.YHighList[row].ToString() + ",");
                                        }
                                    }
                                    else
                                    {
                                        sw.Write(isBoxWhisker ? ",,,,,," : ",,,,");
                                    }
                                }
                                sw.WriteLine();
                            }
                        }

                        // Shown after the writer has been closed, so the file is complete when the
                        // message appears.
                        ModernDialog diag = new ModernDialog
                        {
                            Content = "Group statistics export complete."
                        };
                        diag.Buttons = new Button[] { diag.CloseButton };
                        diag.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        ModernDialog diag = new ModernDialog
                        {
                            Content = "Export Graph Error. Please ensure the destination file is not already opened."
                        };
                        diag.Buttons = new Button[] { diag.CloseButton };
                        diag.ShowDialog();

                        LogService.WriteToErrorLog(
                            this.GetType().ToString(),
                            nameof(ExportGroupStatisticsData),
                            "Export Graph Error",
                            ex.StackTrace
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(
                    this.GetType().ToString(),
                    nameof(ExportGroupStatisticsData),
                    ex.Message,
                    ex.StackTrace
                );
            }
        }
        
        /// <summary>
        /// Extracts the group statistics data from the current graph configuration.
        /// </summary>
        private List<GroupExportData> GetGroupStatisticsDataForExport(
            PlotViewModel pvm, 
            bool exportAllCycles = false,
            bool filterByVisibleData = false)
        {
            // Builds one GroupExportData per group of checked files, skipping groups that are
            // collapsed or end up with no points. Each group's cycles are the union of its files'
            // parsed cycles. For each cycle, every file's X and Y curves are collected and
            // combined into a center trace plus low/high envelope, and for box-and-whisker also
            // quartiles. The points are added with their cycle number repeated. If an exception
            // occurs, it is logged and the groups finished before it are still returned.
            var result = new List<GroupExportData>();
            
            try
            {
                // Cycle Number is used as the X axis data
                int cycleNumberIndex = (int)GlobalVariables.getCycleSummaryEnumValueFromString("Cycle Number");
                
                // Get the Y-axis index from the selected Y value
                int yAxisIndex = (int)(Enums.CycleSummaryAxisType)pvm.SelectedYValue;

                bool showOnlyCommonCycles = false;
                
                // Visible bounds, used when filtering to visible data
                double minX = pvm.PlotModel.ViewXY.XAxes[0].Minimum;
                // The visible bounds are read once, from the first axes as they are when the
                // export starts.
                double maxX = pvm.PlotModel.ViewXY.XAxes[0].Maximum;
                double minY = pvm.PlotModel.ViewXY.YAxes[0].Minimum;
                double maxY = pvm.PlotModel.ViewXY.YAxes[0].Maximum;

                // A snapshot of the file list, used for both the group discovery and the per-group
                // file lookup.
                var uhpcFiles = MainWindow.UHPCFileList.ToList();

                // Group IDs come from checked files only, without duplicates and in ascending
                // order, so the group blocks appear in the CSV in ID order.
                foreach (var groupID in uhpcFiles
                    .Where(f => f.IsChecked())
                    .Select(f => f.FileModel.GroupID)
                    .Distinct()
                    .OrderBy(id => id))
                {
                    // Skip collapsed groups
                    if (pvm.pVMModel.CollapsedGroups.ContainsKey(groupID) &&
                        pvm.pVMModel.CollapsedGroups[groupID])
                    {
                        continue;
                    }

                    // Get group name
                    string groupName = MainWindow.INSTANCE.groupNames.ContainsKey(groupID)
                        ? MainWindow.INSTANCE.groupNames[groupID]
                        : $"Group {groupID}";

                    // The files of this group that are checked; they supply the curves combined
                    // below.
                    var groupDetails = uhpcFiles.Where(f => f.FileModel.GroupID == groupID && f.IsChecked()).ToList();
                    if (groupDetails.Any())
                    {
                        List<int> cyclesKeys;

                        if (showOnlyCommonCycles)
                        {
                            HashSet<int> intersection = null;

                            foreach (var file in groupDetails)
                            {
                                List<int> uhpcParsedCycleList = pvm.GetParsedCycleString(file);
                                List<double> fullCycleList = pvm.GetxData(true, (int)Enums.CycleSummaryAxisType.Cyclenumber, file);
                                var currentCycles = new HashSet<int>(uhpcParsedCycleList.Where(c => fullCycleList.Contains(c)));
                                
                                if (intersection == null)
                                {
                                    intersection = currentCycles;
                                }
                                else
                                {
                                    intersection.IntersectWith(currentCycles);
                                }
                            }

                            cyclesKeys = intersection != null ? intersection.OrderBy(c => c).ToList() : new List<int>();
                        }
                        else
                        {
                            // Union of cycles
                            var allCycles = new HashSet<int>();
                            // Each file's cycles are merged into one sorted set. Files with cycles
                            // {1, 2, 3} and {2, 3, 4} give 1, 2, 3, 4.
                            foreach (var file in groupDetails)
                            {
                                List<int> uhpcParsedCycleList = pvm.GetParsedCycleString(file);
                                allCycles.UnionWith(uhpcParsedCycleList);
                            }
                            cyclesKeys = allCycles.OrderBy(c => c).ToList();
                        }
                        
                        // For box-and-whisker without "All Cycles", only the configured cycle
                        // number is kept, and only if some file of the group has it. Otherwise the
                        // list is empty, the group collects no points, and it is left out of the
                        // result.
                        if (pvm.pVMModel.GroupStatisticsConfig.AnalysisType == GroupStatisticsAnalysisType.BOX_AND_WHISKER 
                            && !exportAllCycles)
                        {
                            int cycleNumber = pvm.pVMModel.GroupStatisticsConfig.CycleNumber;
                            if (cyclesKeys.Contains(cycleNumber))
                            {
                                cyclesKeys = new List<int> { cycleNumber };
                            }
                            else
                            {
                                cyclesKeys = new List<int>();
                            }
                        }

                        // Both dictionaries are keyed by cycle number and hold one curve per file
                        // that has that cycle, X curves in one and Y curves in the other. Files
                        // are added in the same order to both, so position k in each refers to the
                        // same file.
                        var dynCycleList = new Dictionary<int, List<List<double>>>();
                        var dynDataList = new Dictionary<int, List<List<double>>>();

                        foreach (var file in groupDetails)
                        {
                            List<double> fullCycleList = pvm.GetxData(true, (int)Enums.CycleSummaryAxisType.Cyclenumber, file);
                            List<double> xAxisDataArray = pvm.GetxData(true, cycleNumberIndex, file);
                            List<double> yAxisDataArray = pvm.GetyData(true, yAxisIndex, file);
                            
                            foreach (var cycle in cyclesKeys)
                            {
                                // A cycle missing from this file's cycle-number column gives -1
                                // and is skipped for this file only, so fewer curves are combined
                                // for that cycle.
                                int cycleIndex = fullCycleList.IndexOf(cycle); // Find index by cycle number
                                if (cycleIndex != -1)
                                {
                                    var actualX = pvm.GetCycleData(cycleIndex, xAxisDataArray, true, file, pvm.pVMModel.XAxisUnit, false, false, -10, false);
                                    var actualY = pvm.GetCycleData(cycleIndex, yAxisDataArray, true, file, pvm.pVMModel.YAxisUnit, true, false, -10, false);
                                    
                                    // The first file that has this cycle creates the entries in
                                    // both dictionaries at once, which keeps their keys identical.
                                    if (!dynCycleList.ContainsKey(cycle))
                                    {
                                        dynCycleList[cycle] = new List<List<double>>();
                                        dynDataList[cycle] = new List<List<double>>();
                                    }
                                    dynCycleList[cycle].Add(actualX);
                                    dynDataList[cycle].Add(actualY);
                                }
                            }
                        }

                        // A group's points from all its cycles accumulate here, in ascending cycle
                        // order.
                        var groupExportData = new GroupExportData { GroupName = groupName };
                        
                        // Calculate combined curve per cycle and aggregate
                        foreach (var cycle in cyclesKeys)
                        {
                            if (dynCycleList.ContainsKey(cycle))
                            {
                                // With only common cycles, skip cycles missing from any file of the group
                                if(showOnlyCommonCycles && dynCycleList[cycle].Count < groupDetails.Count)
                                {
                                    continue;
                                }
                                
                                List<double> xTrace;
                                List<double> yCenterTrace, yHighTrace, yLowTrace;
                                List<double> yQ1Trace = null, yQ3Trace = null;

                                // Box-and-whisker always uses median centers, a MIN_MAX envelope
                                // for the low and high columns, and quartiles for Q1 and Q3. The
                                // other types use the configured trace and envelope. The X trace
                                // is combined the same way as Y, and a cycle whose center traces
                                // come back empty contributes no points.
                                if (pvm.pVMModel.GroupStatisticsConfig.AnalysisType == GroupStatisticsAnalysisType.BOX_AND_WHISKER)
                                {
                                    // Box & Whisker export full statistics
                                    xTrace = pvm.CalculateCenterTrace(dynCycleList[cycle], GroupStatisticsTrace.MEDIAN);
                                    yCenterTrace = pvm.CalculateCenterTrace(dynDataList[cycle], GroupStatisticsTrace.MEDIAN);
                                    
                                    if (xTrace.Count == 0 || yCenterTrace.Count == 0)
                                    {
                                        continue;
                                    }
                                    
                                    var envelope = pvm.CalculateEnvelopeData(dynDataList[cycle], yCenterTrace, GroupStatisticsEnvelope.MIN_MAX);
                                    yHighTrace = envelope.maximum;
                                    yLowTrace = envelope.minimum;
                                    
                                    // Calculate quartiles for Box & Whisker
                                    var quartiles = pvm.CalculateQuartiles(dynDataList[cycle]);
                                    yQ1Trace = quartiles.first;
                                    yQ3Trace = quartiles.third;
                                }
                                else
                                {
                                    // Mean/Median
                                    xTrace = pvm.CalculateCenterTrace(dynCycleList[cycle], pvm.pVMModel.GroupStatisticsConfig.Trace);
                                    yCenterTrace = pvm.CalculateCenterTrace(dynDataList[cycle], pvm.pVMModel.GroupStatisticsConfig.Trace);
                                    
                                    if (xTrace.Count == 0 || yCenterTrace.Count == 0)
                                    {
                                        continue;
                                    }
                                    
                                    var envelope = pvm.CalculateEnvelopeData(dynDataList[cycle], yCenterTrace, pvm.pVMModel.GroupStatisticsConfig.Envelope);
                                    yHighTrace = envelope.maximum;
                                    yLowTrace = envelope.minimum;
                                }

                                // Add data points for this cycle
                                for (int j = 0; j < xTrace.Count; j++)
                                {
                                    // Skip points outside the visible area when filtering to visible data
                                    if(filterByVisibleData &&
                                        (xTrace[j] < minX ||
                                        xTrace[j] > maxX ||
                                        yCenterTrace[j] < minY ||
                                        yCenterTrace[j] > maxY))
                                    {
                                        continue;
                                    }

                                    // Only the X and center Y values are tested against the
                                    // visible bounds; the low, high and quartile values of a kept
                                    // point are written even when they lie outside the view.
                                    groupExportData.CycleList.Add(cycle);
                                    groupExportData.XList.Add(xTrace[j]);
                                    groupExportData.YCenterList.Add(yCenterTrace[j]);
                                    groupExportData.YHighList.Add(yHighTrace[j]);
                                    groupExportData.YLowList.Add(yLowTrace[j]);
                                    
                                    // Add Q1 and Q3 for Box & Whisker
                                    if (yQ1Trace != null && yQ3Trace != null && j < yQ1Trace.Count && j < yQ3Trace.Count)
                                    {
                                        // The quartile lists grow only when quartile traces exist,
                                        // so they stay empty for the non-box types; the writer
                                        // reads them only in box-and-whisker mode.
                                        groupExportData.YQ1List.Add(yQ1Trace[j]);
                                        groupExportData.YQ3List.Add(yQ3Trace[j]);
                                    }
                                }
                            }
                        }

                        // Groups with no points are dropped, so when every group ends empty the
                        // caller shows its "no group data" message.
                        if (groupExportData.CycleList.Count > 0)
                        {
                            result.Add(groupExportData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(
                    this.GetType().ToString(),
                    nameof(GetGroupStatisticsDataForExport),
                    ex.Message,
                    ex.StackTrace
                );
            }
            
            return result;
        }
        /// <summary>
        /// Sort order for the axis-picker descriptions: "ΔV" always comes first, and everything
        /// else follows in case-insensitive ordinal order. Example: "Voltage", "ΔV" and "current"
        /// sort as ΔV, current, Voltage.
        /// </summary>
        public class CustomDescriptionComparer : IComparer<string>
        {
            /// <summary>
            /// When both strings are "ΔV", neither early return applies and the ordinal comparison
            /// returns 0, so they count as equal.
            /// </summary>
            public int Compare(string x, string y)
            {
                // Determine if x or y is "ΔV" and ensure it comes first.
                if (x == "ΔV" && y != "ΔV") return -1;  // "ΔV" comes before y.
                if (y == "ΔV" && x != "ΔV") return 1;   // "ΔV" comes before x.

                // For all other cases, default to OrdinalIgnoreCase string comparison.
                return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
            }
        }

    }
}

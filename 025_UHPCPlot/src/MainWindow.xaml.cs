using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.WindowsAPICodePack.Dialogs;
using UHPC_Plot.Commands;
using UHPC_Plot.Model;
using UHPC_Plot.Services;
using UHPC_Plot.UHPC_File;
using UHPC_Plot.UserControls;
using UHPC_Plot.Utils;

namespace UHPC_Plot
{
    /// <summary>
    /// The main window: the grouped list of loaded files, the menus of PlotCommands and the
    /// graphs. The graphs themselves live in MainWindow.Graphs.cs, which implements the partial
    /// methods declared at the end of this file.
    /// </summary>
    public partial class MainWindow : ModernWindow
    {
        public static MainWindow INSTANCE;

        /// <summary>
        /// Every loaded file, in load order; the file list shows them grouped and sorted.
        /// </summary>
        public static ObservableCollection<UHPCFile> UHPCFileList { get; } = new ObservableCollection<UHPCFile>();

        /// <summary>
        /// The answers to the trim prompt that hold for the rest of a load.
        /// </summary>
        public static bool yesToAllTrimData;
        public static bool noToAllTrimData;

        /// <summary>
        /// Set while graphs are being set up, so changing their axes does not redraw them.
        /// </summary>
        public static bool initializeLock;

        public bool ContainsChamberTemperature;
        public bool AlreadyShowedPromptDisconnectStepEndpointsCC;

        private readonly GroupingUtils groupingUtils;
        private BackgroundWorker fileLoader;

        public MainWindow()
        {
            INSTANCE = this;
            InitializeComponent();
            groupingUtils = new GroupingUtils(FileListView);
            BindCommands();
            CreateGraphs();
        }

        public bool GradientChecked => GradientCB.IsChecked == true;

        public bool IsSinglePanel => HomeGrid.Visibility == Visibility.Visible;

        public Dictionary<int, string> groupNames => groupingUtils.GroupNames;

        public Color GetGroupColor(int groupID) => groupingUtils.GetGroupColor(groupID);

        private List<UHPCFile> SelectedFiles => FileListView.SelectedItems.Cast<UHPCFile>().ToList();

        #region Start and close
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (ChartSettings.LoadedSettings.SingleGraphOnly || !ChartSettings.LoadedSettings.MultiGraphOnLoad)
                ShowGraphPanel(true);

            LoadConfigurationModel lastSession = ChartSettings.LoadedSettings.LastUsedConfigurationModel;
            if (SettingsModel.LoadedSettings.AskOpenPreviousSessionOnStartup && lastSession != null && lastSession.UHPCFileModelList.Count > 0
                && DialogUtils.ShowModernDialogWithYesAndNo("Open the " + lastSession.UHPCFileModelList.Count + " file(s) of the previous session?", this))
            {
                LoadFiles(lastSession.UHPCFileModelList.Select(m => m.FullFileName).ToList(), lastSession.UHPCFileModelList);
            }
            else if (SettingsModel.LoadedSettings.AskOpenFilesOnStartup)
            {
                OpenFiles();
            }
        }

        /// <summary>
        /// The file list is kept as the previous session for the next start.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            fileLoader?.CancelAsync();
            var session = new LoadConfigurationModel();
            session.UHPCFileModelList.AddRange(UHPCFileList.Select(f => f.FileModel));
            ChartSettings.LoadedSettings.WriteLatestLoadConfigurationModel(session);
        }
        #endregion

        #region Commands
        private void BindCommands()
        {
            Bind(PlotCommands.Exit, () => Close());
            Bind(PlotCommands.ContactUs, () => OpenLink("ContactUsLink"));
            Bind(PlotCommands.CheckForUpdate, () => OpenLink("DownloadsLink"));
            Bind(PlotCommands.ViewCustomerKnowledgeBase, () => OpenLink("KnowledgeBaseLink"));
            Bind(PlotCommands.ReleaseNotes, () => OpenDocument(Path.Combine("Assets", "UHPC Manuals", "UHPC_Release_Notes.pdf")));
            Bind(PlotCommands.SoftwareManual, () => OpenDocument(Path.Combine("Assets", "UHPC Manuals", "UHPC_Plot_Manual.pdf")));
            Bind(PlotCommands.UHPCControl, () => OpenLink("UHPCControlPath"));
            Bind(PlotCommands.UHPCProtocol, () => OpenLink("UHPCProtocolDesignerPath"));
            Bind(PlotCommands.ChartSettings, ShowChartSettings);
            Bind(PlotCommands.NotificationSettings, () => new SettingsView().ShowDialog(this));
            Bind(PlotCommands.MemorySettings, () => new MemorySettingsView().ShowDialog(this));
            Bind(PlotCommands.About, () => new ModernDialog { Title = "About", Content = new AboutPage(), Owner = this }.ShowDialog());
            Bind(PlotCommands.Open, OpenFiles);
            Bind(PlotCommands.EscapeKey, () => { fileLoader?.CancelAsync(); FileListView.SelectedItems.Clear(); });
            Bind(PlotCommands.SortAscending, () => SortFiles(true));
            Bind(PlotCommands.SortDescending, () => SortFiles(false));
            Bind(PlotCommands.BatchColour, () => CustomColorPicker.SelectNewColour(SelectedFiles), true);
            Bind(PlotCommands.CopyFilesToNewLocation, CopyFilesToNewLocation, true);
            Bind(PlotCommands.ResetZoom, () => ResetGraphZoom(false));
            Bind(PlotCommands.CopyToClipBoard, CopyGraphToClipboard);
            Bind(PlotCommands.RemoveFromList, RemoveSelectedFiles, true);
            Bind(PlotCommands.ShowCycles, ShowCycles, true);
            Bind(PlotCommands.DisplayOrHideSelected, () => SetChecked(SelectedFiles, null), true);
            Bind(PlotCommands.ExportProcessedDataPage, ExportProcessedData);
            Bind(PlotCommands.SavePageAsDefault, SavePageAsDefault);
            Bind(PlotCommands.ReloadData, ReloadFiles);
            Bind(PlotCommands.Merge, MergeFiles, true);
            Bind(PlotCommands.SelectAll, () => SetChecked(UHPCFileList.ToList(), true));
            Bind(PlotCommands.DeSelectAll, () => SetChecked(UHPCFileList.ToList(), false));
            Bind(PlotCommands.ChangeColor, () => CustomColorPicker.SelectNewColour(SelectedFiles[0]), true);
            Bind(PlotCommands.ShowInFolder, ShowInFolder, true);
            Bind(PlotCommands.RenameFile, RenameFile, true);
            Bind(PlotCommands.MultiPanel, () => MultiGraphViewBtn_Click(null, null));
            Bind(PlotCommands.SaveFileList, () => SaveFileListAndPreset());
            Bind(PlotCommands.LoadFileList, () => LoadFileListAndPreset());
        }

        private void Bind(RoutedUICommand command, Action execute, bool needsSelection = false)
        {
            CommandBindings.Add(new CommandBinding(command, (s, e) => execute(),
                (s, e) => e.CanExecute = !needsSelection || FileListView.SelectedItems.Count > 0));
        }

        /// <summary>
        /// Opens the link or program that the named setting holds.
        /// </summary>
        private void OpenLink(string settingName)
        {
            string target = ConfigurationManager.AppSettings[settingName];
            if (string.IsNullOrEmpty(target))
            {
                DialogUtils.showModernErrorDialog("No " + settingName + " is set in the program's settings.");
                return;
            }
            StartShell(target);
        }

        private void OpenDocument(string relativePath)
        {
            StartShell(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath));
        }

        private void StartShell(string target)
        {
            try
            {
                Process.Start(new ProcessStartInfo(target) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(StartShell), ex.Message, ex.StackTrace);
                DialogUtils.showModernErrorDialog("Unable to open " + target);
            }
        }

        private void ShowChartSettings()
        {
            var view = new ChartSettingsView(ChartSettings.LoadedSettings.Copy()) { Owner = this };
            if (view.ShowDialog() == true)
            {
                ChartSettings.LoadedSettings.UpdateSettings(view.Settings);
                foreach (GraphControl graph in AllGraphs)
                    graph.UpdatePlot();
            }
        }

        private void GraphViewsBtn_Click(object sender, RoutedEventArgs e)
        {
            var views = new ObservableCollection<string>(ChartSettings.LoadedSettings.UserViewsMap.Keys);
            new AddUserViewsWindow(views, ChartSettings.LoadedSettings.SelectedUserView) { Owner = this }.ShowDialog();
            if (ChartSettings.LoadedSettings.UserViewsMap.TryGetValue(ChartSettings.LoadedSettings.SelectedUserView, out UserView view) && view != null)
                ApplyUserView(view);
        }

        private void PreferredColoursBtn_Click(object sender, RoutedEventArgs e)
        {
            new PreferredColorSettings(ChartSettings.LoadedSettings.UserColorMode) { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Saves the graphs as they are now under the selected view's name.
        /// </summary>
        private void SavePageAsDefault()
        {
            ChartSettings.LoadedSettings.AddUserView(GetCurrentView(ChartSettings.LoadedSettings.SelectedUserView));
        }

        /// <summary>
        /// The view of the graphs as they are now.
        /// </summary>
        public UserView GetCurrentView(string viewName)
        {
            var graphDetails = new List<GraphDetails>();
            CollectGraphDetails(graphDetails);
            return new UserView(viewName, graphDetails);
        }
        #endregion

        #region Loading files
        private void OpenFiles()
        {
            Microsoft.Win32.OpenFileDialog dialog = DialogUtils.getOpenFileDialog(GlobalVariables.CSVFilesFilter, ChartSettings.LoadedSettings.OpenFilesDefaultPath);
            dialog.Multiselect = true;
            if (dialog.ShowDialog(this) != true)
                return;
            ChartSettings.LoadedSettings.WriteOpenFilesDefaultPath(Path.GetDirectoryName(dialog.FileNames[0]));
            LoadFiles(dialog.FileNames.ToList(), null);
        }

        /// <summary>
        /// Reads the files in the background, then adds those that loaded to the list and the
        /// graphs. A saved model of the same file brings back its label, colour, group and check
        /// state.
        /// </summary>
        public void LoadFiles(List<string> fileNames, List<UHPCFileModel> savedModels)
        {
            if (fileLoader != null && fileLoader.IsBusy)
            {
                DialogUtils.showModernErrorDialog("Files are still loading. Press Escape to stop loading them.");
                return;
            }
            if (!HasEnoughMemory())
                return;

            yesToAllTrimData = false;
            noToAllTrimData = false;
            StatusTB.Text = "Loading " + fileNames.Count + " file(s)...";
            var results = new List<(UHPCFile file, Enums.FileLoadStatus status)>();
            fileLoader = new BackgroundWorker { WorkerSupportsCancellation = true };
            fileLoader.DoWork += (s, e) =>
            {
                foreach (string fileName in fileNames)
                {
                    if (fileLoader.CancellationPending)
                        break;
                    var file = new UHPCFile();
                    results.Add((file, file.ReadUHPCFile(fileName, fileLoader)));
                }
            };
            fileLoader.RunWorkerCompleted += (s, e) =>
            {
                StatusTB.Text = string.Empty;
                if (e.Error != null)
                    LogService.WriteToErrorLog(GetType().ToString(), nameof(LoadFiles), e.Error.Message, e.Error.StackTrace);
                AddLoadedFiles(results, savedModels);
            };
            fileLoader.RunWorkerAsync();
        }

        private void AddLoadedFiles(List<(UHPCFile file, Enums.FileLoadStatus status)> results, List<UHPCFileModel> savedModels)
        {
            var failed = new List<string>();
            var added = new List<UHPCFile>();
            foreach (var (file, status) in results)
            {
                if (status == Enums.FileLoadStatus.Incorrect)
                {
                    failed.Add(file.getFullFileName());
                    continue;
                }
                if (status == Enums.FileLoadStatus.CycleCounterIssue && DialogUtils.ShowModernDialogWithYesAndNo(
                    "The cycle numbers of " + file.getFileName() + " do not split its charges and discharges into cycles. Split the cycles from the charge and discharge steps instead?", this))
                {
                    file.UseValtelinCycles = true;
                    file.SplitIntoCycles();
                    file.CalculateAverageVoltages();
                    file.ExtractSummaryData();
                }

                UHPCFileModel saved = savedModels?.FirstOrDefault(m => m.FullFileName == file.getFullFileName());
                if (saved != null)
                {
                    file.FileModel.FileName = saved.FileName;
                    file.FileModel.IsChecked = saved.IsChecked;
                    file.FileModel.Color = saved.Color;
                    file.FileModel.GroupID = saved.GroupID;
                    file.FileModel.GroupName = saved.GroupName;
                    file.FileModel.GroupColor = saved.GroupColor;
                    file.FileModel.SortOrder = saved.SortOrder;
                    if (!string.IsNullOrWhiteSpace(saved.GroupName))
                        groupingUtils.GroupNames[saved.GroupID] = saved.GroupName;
                }
                else
                {
                    file.FileModel.Color = NextFileColour();
                    file.FileModel.GroupID = 1;
                    file.FileModel.GroupName = groupingUtils.GetGroupName(1);
                    file.FileModel.SortOrder = UHPCFileList.Count(f => f.FileModel.GroupID == 1);
                }
                UHPCFileList.Add(file);
                added.Add(file);
            }

            if (failed.Count > 0)
                DialogUtils.showModernErrorDialog("Unable to load:\r\n" + string.Join("\r\n", failed));
            if (added.Count == 0)
                return;

            groupingUtils.InitializeDefaultGroupColors();
            groupingUtils.SyncGroupNamesToFileModels();
            groupingUtils.RefreshFileListGrouping();
            AddFilesToEachGraph(added);
        }

        /// <summary>
        /// The first preferred colour that no loaded file has, or the first preferred colour when
        /// all are taken.
        /// </summary>
        private Color NextFileColour()
        {
            List<Color> preferred = ChartSettings.LoadedSettings.GetCurrentUserPreferredColors().ToList();
            if (preferred.Count == 0)
                return Colors.Black;
            List<Color> free = preferred.Where(c => UHPCFileList.All(f => f.FileModel.Color != c)).ToList();
            return free.Count > 0 ? free[0] : preferred[UHPCFileList.Count % preferred.Count];
        }

        /// <summary>
        /// With memory protection on, loading is refused while free memory is below the minimum.
        /// </summary>
        private bool HasEnoughMemory()
        {
            if (!SettingsModel.LoadedSettings.EnableMemoryProtection)
                return true;
            double freeGB = new Microsoft.VisualBasic.Devices.ComputerInfo().AvailablePhysicalMemory / (1024.0 * 1024 * 1024);
            if (freeGB >= SettingsModel.LoadedSettings.MinimumFreeMemoryGB)
                return true;
            DialogUtils.showModernErrorDialog($"Only {freeGB:0.0} GB of memory is free, below the minimum of {SettingsModel.LoadedSettings.MinimumFreeMemoryGB} GB set in {PlotCommands.MemorySettings.Text}. Close some files or programs and try again.");
            return false;
        }

        /// <summary>
        /// Reads the selected files, or all files when none is selected, from disk again.
        /// </summary>
        private void ReloadFiles()
        {
            List<UHPCFile> files = SelectedFiles.Count > 0 ? SelectedFiles : UHPCFileList.ToList();
            if (files.Count == 0)
                return;
            RemoveFiles(files);
            LoadFiles(files.Select(f => f.getFullFileName()).ToList(), files.Select(f => f.FileModel).ToList());
        }

        /// <summary>
        /// Joins the selected files into one new file, in start time or list order, and loads it.
        /// </summary>
        private void MergeFiles()
        {
            List<UHPCFile> files = SelectedFiles;
            if (files.Count < 2)
            {
                DialogUtils.showModernErrorDialog("Select two or more files to merge.");
                return;
            }
            var mergeControl = new MergeControl(new ObservableCollection<UHPCFile>(files));
            if (!DialogUtils.ShowModernDialogWithCancel(mergeControl, this))
                return;

            List<UHPCFile> ordered = mergeControl.StartTimeChecked ? mergeControl.FileNameList.OrderBy(f => f.StartTime).ToList() : mergeControl.FileNameList.ToList();
            Microsoft.Win32.SaveFileDialog dialog = DialogUtils.getSaveFileDialog(GlobalVariables.CSVFilesFilter, "csv", Path.GetDirectoryName(ordered[0].getFullFileName()));
            dialog.FileName = ordered[0].getFileName() + "_merged.csv";
            if (dialog.ShowDialog(this) != true)
                return;
            try
            {
                UHPCFileMerger.Merge(ordered.Select(f => f.getFullFileName()).ToList(), dialog.FileName,
                    mergeControl.ModifyTimeChecked, mergeControl.ModifyCycleChecked, mergeControl.ModifyCapacityChecked);
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(MergeFiles), ex.Message, ex.StackTrace);
                DialogUtils.showModernErrorDialog("Unable to merge the files: " + ex.Message);
                return;
            }
            LoadFiles(new List<string> { dialog.FileName }, null);
        }
        #endregion

        #region File list
        private void RemoveSelectedFiles()
        {
            RemoveFiles(SelectedFiles);
            groupingUtils.RefreshFileListGrouping();
        }

        private void RemoveFiles(List<UHPCFile> files)
        {
            foreach (UHPCFile file in files)
                UHPCFileList.Remove(file);
            RefreshGraphs();
        }

        /// <summary>
        /// Sets the check state of the files; null flips each one.
        /// </summary>
        private void SetChecked(List<UHPCFile> files, bool? isChecked)
        {
            foreach (UHPCFile file in files)
                file.FileModel.IsChecked = isChecked ?? !file.FileModel.IsChecked;
            RefreshGraphs();
        }

        /// <summary>
        /// Orders the files of each group by label.
        /// </summary>
        private void SortFiles(bool ascending)
        {
            foreach (var group in UHPCFileList.GroupBy(f => f.FileModel.GroupID))
            {
                var sorted = ascending ? group.OrderBy(f => f.getFileName(), StringComparer.OrdinalIgnoreCase).ToList()
                                       : group.OrderByDescending(f => f.getFileName(), StringComparer.OrdinalIgnoreCase).ToList();
                for (int i = 0; i < sorted.Count; i++)
                    sorted[i].FileModel.SortOrder = i;
            }
            groupingUtils.RefreshFileListGrouping();
        }

        private void ShowCycles()
        {
            var dialog = new DisplayListDialog();
            dialog.ItemList = new ObservableCollection<string>(SelectedFiles.Select(f => f.CycleList.Count == 0
                ? f.getFileName() + ": no cycles"
                : $"{f.getFileName()}: {f.CycleList.Count} cycles ({f.CycleList.First().CycleNumber} - {f.CycleList.Last().CycleNumber})"));
            // ItemList gives no change notice, so the dialog binds again now that it is set.
            dialog.DataContext = null;
            dialog.DataContext = dialog;
            new ModernDialog { Title = PlotCommands.ShowCycles.Text, Content = dialog, Owner = this }.ShowDialog();
        }

        private void ShowInFolder()
        {
            foreach (string folder in SelectedFiles.Select(f => Path.GetDirectoryName(f.getFullFileName())).Distinct())
                HelperMethods.ShowFolder(folder, ChartSettings.LoadedSettings.OpenFilesDefaultPath);
        }

        private void RenameFile()
        {
            UHPCFile file = SelectedFiles[0];
            var textBox = new TextBox { Text = file.getFileName(), MinWidth = 300 };
            if (DialogUtils.ShowModernDialogWithCancel(textBox, this) && !string.IsNullOrWhiteSpace(textBox.Text))
            {
                file.FileModel.FileName = textBox.Text.Trim();
                RefreshGraphs();
            }
        }

        private void CopyFilesToNewLocation()
        {
            CommonOpenFileDialog dialog = DialogUtils.GetFolderDialog(ChartSettings.LoadedSettings.ExportFilesDefaultPath);
            if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
                return;
            ChartSettings.LoadedSettings.WriteExportFilesDefaultPath(dialog.FileName);
            var failed = new List<string>();
            foreach (UHPCFile file in SelectedFiles)
            {
                try
                {
                    File.Copy(file.getFullFileName(), Path.Combine(dialog.FileName, Path.GetFileName(file.getFullFileName())), true);
                }
                catch (Exception ex)
                {
                    LogService.WriteToErrorLog(GetType().ToString(), nameof(CopyFilesToNewLocation), ex.Message, ex.StackTrace);
                    failed.Add(file.getFullFileName());
                }
            }
            DialogUtils.ShowInFolderPopup(failed.Count == 0 ? "The files were copied to " + dialog.FileName : "Unable to copy:\r\n" + string.Join("\r\n", failed),
                dialog.FileName, ChartSettings.LoadedSettings.ExportFilesDefaultPath, new List<string> { "OK" });
        }

        /// <summary>
        /// Writes the processed data of every checked file to a chosen folder: capacity and
        /// voltage, the same per cycle, the discharge capacities and the voltage drops, in mAh.
        /// </summary>
        private void ExportProcessedData()
        {
            CommonOpenFileDialog dialog = DialogUtils.GetFolderDialog(ChartSettings.LoadedSettings.ExportFilesDefaultPath);
            if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
                return;
            ChartSettings.LoadedSettings.WriteExportFilesDefaultPath(dialog.FileName);
            foreach (UHPCFile file in UHPCFileList.Where(f => f.IsChecked()))
            {
                double scale = file.GetCapacityScaleFactor("(mAh)");
                file.WriteVQFile(dialog.FileName, "_VQ.csv", true, true, false, false, scale, "(mAh)");
                file.WriteVQCycleFile(dialog.FileName, "_VQ_Cycles.csv", true, true, false, false, false, false, scale, "(mAh)");
                file.WriteDischargeCapacities(dialog.FileName, "_DischargeCapacities.csv", scale);
                file.WriteVDrop(dialog.FileName, "_VDrop.csv");
            }
            DialogUtils.ShowInFolderPopup("The processed data was exported to " + dialog.FileName, dialog.FileName,
                ChartSettings.LoadedSettings.ExportFilesDefaultPath, new List<string> { "OK" });
        }

        private void FileCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            if (IsLoaded)
                RefreshGraphs();
        }

        private void FileColourPicker_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is UHPCFile file)
                CustomColorPicker.SelectNewColour(file);
        }

        private void GradientCB_Changed(object sender, RoutedEventArgs e)
        {
            if (IsLoaded)
                RefreshGraphs();
        }

        // Hovering a file in the list highlights its series on every graph.
        private void ListViewItem_MouseEnter(object sender, MouseEventArgs e) => HighlightFile(sender, true);
        private void ListViewItem_MouseLeave(object sender, MouseEventArgs e) => HighlightFile(sender, false);

        private void CycleTB_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                RefreshGraphs();
        }
        #endregion

        #region Grouping
        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) => groupingUtils.ListViewItem_PreviewMouseLeftButtonDown(sender, e);
        private void ListViewItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) => groupingUtils.ListViewItem_PreviewMouseLeftButtonUp(sender, e);
        private void ListViewItem_MouseMove(object sender, MouseEventArgs e) => groupingUtils.ListViewItem_MouseMove(sender, e);
        private void ListViewItem_Drop(object sender, DragEventArgs e) => groupingUtils.ListViewItem_Drop(sender, e);
        private void ListViewItem_DragOver(object sender, DragEventArgs e) => groupingUtils.ListViewItem_DragOver(sender, e);
        private void ListViewItem_DragLeave(object sender, DragEventArgs e) => groupingUtils.ListViewItem_DragLeave(sender, e);
        private void GroupHeader_Drop(object sender, DragEventArgs e) => groupingUtils.GroupHeader_Drop(sender, e);
        private void GroupHeader_DragOver(object sender, DragEventArgs e) => groupingUtils.GroupHeader_DragOver(sender, e);
        private void CreateNewGroup_Drop(object sender, DragEventArgs e) => groupingUtils.CreateNewGroup_Drop(sender, e);
        private void CreateNewGroup_DragOver(object sender, DragEventArgs e) => groupingUtils.CreateNewGroup_DragOver(sender, e);
        private void RenameGroup_Click(object sender, RoutedEventArgs e) => groupingUtils.RenameGroup_Click(sender, e);
        private void GroupName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => groupingUtils.GroupName_MouseLeftButtonDown(sender, e);
        private void GroupNameEdit_LostFocus(object sender, RoutedEventArgs e) => groupingUtils.GroupNameEdit_LostFocus(sender, e);
        private void GroupNameEdit_KeyDown(object sender, KeyEventArgs e) => groupingUtils.GroupNameEdit_KeyDown(sender, e);
        private void GroupExpander_Expanded(object sender, RoutedEventArgs e) { groupingUtils.GroupExpander_Expanded(sender, e); ApplyCollapsedGroups(); }
        private void GroupExpander_Collapsed(object sender, RoutedEventArgs e) { groupingUtils.GroupExpander_Collapsed(sender, e); ApplyCollapsedGroups(); }
        #endregion

        #region Graphs
        /// <summary>
        /// Draws the files again on every graph, after a colour or file change.
        /// </summary>
        public void AddFilesToEachGraph(List<UHPCFile> files)
        {
            AddFilesToGraphs(files);
        }

        public void ResetZoomForGroupStatistics()
        {
            ResetGraphZoom(true);
        }

        /// <summary>
        /// Rebuilds the series of every graph after files moved between groups.
        /// </summary>
        public void ResetSeriesDataForGroupChange()
        {
            RefreshGraphs();
        }

        /// <summary>
        /// Copies the graphs shown, the single graph or all four, to the clipboard as an image.
        /// </summary>
        private void CopyGraphToClipboard()
        {
            FrameworkElement shown = IsSinglePanel ? HomeGrid : MultiGraphHost;
            if (shown.ActualWidth < 1 || shown.ActualHeight < 1)
                return;
            var bitmap = new System.Windows.Media.Imaging.RenderTargetBitmap((int)shown.ActualWidth, (int)shown.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(shown);
            Clipboard.SetImage(bitmap);
        }

        public void MultiGraphViewBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ChartSettings.LoadedSettings.SingleGraphOnly)
            {
                DialogUtils.showModernErrorDialog("The 4-graph view is off in " + PlotCommands.MemorySettings.Text + ".");
                return;
            }
            ShowGraphPanel(false);
        }

        private void SingleGraphViewBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowGraphPanel(true);
        }

        // Implemented in MainWindow.Graphs.cs, over the graphs of ElvaRo.WPF.Charting.
        partial void CreateGraphs();
        partial void AddFilesToGraphs(List<UHPCFile> files);
        partial void RefreshGraphs();
        partial void ResetGraphZoom(bool groupStatisticsOnly);
        partial void ShowGraphPanel(bool single);
        partial void CollectGraphDetails(List<GraphDetails> graphDetails);
        partial void ApplyUserView(UserView view);
        partial void SaveFileListAndPreset();
        partial void LoadFileListAndPreset();
        partial void ApplyCollapsedGroups();
        #endregion
    }
}

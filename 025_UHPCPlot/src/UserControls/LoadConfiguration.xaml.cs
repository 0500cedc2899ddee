/*
 * Saves and restores the plot layout as JSON. GetLoadConfigurationModel snapshots the files loaded
 * in MainWindow and, for each graph, its axis titles, summary flag, pVMModel, axis ranges,
 * log-scale flags and graph details into a LoadConfigurationModel. In single-graph-only mode it
 * captures only the top-left graph, otherwise all four. SaveConfiguration serializes that snapshot
 * to a file picked in a save dialog. OpenConfiguration lets the user pick a file and hands its
 * path to ReadConfiguration, which deserializes it and expands ShowBoth flags; cancelling, a
 * failed read or a parse error each yield a new empty LoadConfigurationModel.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using UHPC_Plot.Filters;
using UHPC_Plot.Model;
using UHPC_Plot.Utils;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Interaction logic for LoadConfiguration.xaml
    /// </summary>
    public partial class LoadConfiguration : UserControl
    {
        /// <summary>
        /// Folder that both the save and open dialogs start in; the constructor creates it when it
        /// is missing, so the dialogs open on an existing folder.
        /// </summary>
        public string startUpPath = GlobalVariables.PlotConfigurationsDirectory;

        public LoadConfiguration()
        {
            // The existence check only skips the create call when the folder is already there.
            if (!System.IO.Directory.Exists(startUpPath))
            {
                System.IO.Directory.CreateDirectory(startUpPath);
            }
            this.InitializeComponent();
            // XAML bindings on this control resolve against the control itself.
            this.DataContext = this;
        }

        /// <summary>
        /// Static snapshot that reads MainWindow.UHPCFileList, MainWindow.mainGraphView and
        /// MainWindow.INSTANCE directly, so it must only run after the main window and its graphs
        /// exist. Each call builds a new model.
        /// </summary>
        public static LoadConfigurationModel GetLoadConfigurationModel()
        {
            LoadConfigurationModel savedLoadConfiguration = new LoadConfigurationModel();

            // Adds each loaded file's FileModel in list order; with no files loaded the list stays
            // empty.
            for(int i = 0; i < MainWindow.UHPCFileList.Count; i++)
            {
                savedLoadConfiguration.UHPCFileModelList.Add(MainWindow.UHPCFileList[i].FileModel);
            }
            // In single-graph-only mode only TopLeft is built, from graph1, and SingleGraphMode is
            // forced to true; the other three positions are not set here.
            if (ChartSettings.LoadedSettings.SingleGraphOnly)
            {
                savedLoadConfiguration.DefaultConfigModel = new DefaultConfigModel()
                {
                    TopLeft = new GraphModel()
                    {
                        XTitle = MainWindow.mainGraphView.TopLeft.XAxis,
                        YTitle = MainWindow.mainGraphView.TopLeft.YAxis,
                        IsSummary = MainWindow.mainGraphView.TopLeft.Summary,
                        pVMModel = MainWindow.mainGraphView.TopLeft.pVMModel,
                        StoredAxesMinMax = MainWindow.mainGraphView.graph1.GetAxesMinMax(),
                        IsXAxesLogScaled = MainWindow.mainGraphView.graph1.GetIsXAxisLogScaled(),
                        IsYAxesLogScaled = MainWindow.mainGraphView.graph1.GetIsYAxisLogScaled(),
                        SavedGraphDetails = MainWindow.mainGraphView.graph1.GetAsGraphDetails()
                    },
                    SingleGraphMode = true
                };
            }
            else
            {
                // Each view position is paired with one graph: TopLeft with graph1, TopRight with
                // graph2, BottomLeft with graph3 and BottomRight with graph4. Keep this pairing
                // when editing. SingleGraphMode records whether HomeGrid is visible at the moment
                // of saving.
                savedLoadConfiguration.DefaultConfigModel = new DefaultConfigModel()
                {
                    TopLeft = new GraphModel()
                    {
                        XTitle = MainWindow.mainGraphView.TopLeft.XAxis,
                        YTitle = MainWindow.mainGraphView.TopLeft.YAxis,
                        IsSummary = MainWindow.mainGraphView.TopLeft.Summary,
                        pVMModel = MainWindow.mainGraphView.TopLeft.pVMModel,
                        StoredAxesMinMax = MainWindow.mainGraphView.graph1.GetAxesMinMax(),
                        IsXAxesLogScaled = MainWindow.mainGraphView.graph1.GetIsXAxisLogScaled(),
                        IsYAxesLogScaled = MainWindow.mainGraphView.graph1.GetIsYAxisLogScaled(),
                        SavedGraphDetails = MainWindow.mainGraphView.graph1.GetAsGraphDetails()
                    },
                    TopRight = new GraphModel()
                    {
                        XTitle = MainWindow.mainGraphView.TopRight.XAxis,
                        YTitle = MainWindow.mainGraphView.TopRight.YAxis,
                        IsSummary = MainWindow.mainGraphView.TopRight.Summary,
                        pVMModel = MainWindow.mainGraphView.TopRight.pVMModel,
                        StoredAxesMinMax = MainWindow.mainGraphView.graph2.GetAxesMinMax(),
                        IsXAxesLogScaled = MainWindow.mainGraphView.graph2.GetIsXAxisLogScaled(),
                        IsYAxesLogScaled = MainWindow.mainGraphView.graph2.GetIsYAxisLogScaled(),
                        SavedGraphDetails = MainWindow.mainGraphView.graph2.GetAsGraphDetails()
                    },
                    BottomLeft = new GraphModel()
                    {
                        XTitle = MainWindow.mainGraphView.BottomLeft.XAxis,
                        YTitle = MainWindow.mainGraphView.BottomLeft.YAxis,
                        IsSummary = MainWindow.mainGraphView.BottomLeft.Summary,
                        pVMModel = MainWindow.mainGraphView.BottomLeft.pVMModel,
                        StoredAxesMinMax = MainWindow.mainGraphView.graph3.GetAxesMinMax(),
                        IsXAxesLogScaled = MainWindow.mainGraphView.graph3.GetIsXAxisLogScaled(),
                        IsYAxesLogScaled = MainWindow.mainGraphView.graph3.GetIsYAxisLogScaled(),
                        SavedGraphDetails = MainWindow.mainGraphView.graph3.GetAsGraphDetails()
                    },
                    BottomRight = new GraphModel()
                    {
                        XTitle = MainWindow.mainGraphView.BottomRight.XAxis,
                        YTitle = MainWindow.mainGraphView.BottomRight.YAxis,
                        IsSummary = MainWindow.mainGraphView.BottomRight.Summary,
                        pVMModel = MainWindow.mainGraphView.BottomRight.pVMModel,
                        StoredAxesMinMax = MainWindow.mainGraphView.graph4.GetAxesMinMax(),
                        IsXAxesLogScaled = MainWindow.mainGraphView.graph4.GetIsXAxisLogScaled(),
                        IsYAxesLogScaled = MainWindow.mainGraphView.graph4.GetIsYAxisLogScaled(),
                        SavedGraphDetails = MainWindow.mainGraphView.graph4.GetAsGraphDetails()
                    },
                    SingleGraphMode = MainWindow.INSTANCE.HomeGrid.Visibility == Visibility.Visible
                };
            }
            return savedLoadConfiguration;
        }

        /// <summary>
        /// Writes the current layout to a user-chosen file. In single-graph-only mode it only shows
        /// a message and writes nothing.
        /// </summary>
        public void SaveConfiguration()
        {
            if (ChartSettings.LoadedSettings.SingleGraphOnly)
            {
                new ModernDialog
                {
                    Content = "Can not save configuration for 'single graph only' memory optimization mode yet."
                }.ShowDialog();
            }
            else
            {
                // Offers .json and .txt with json as the default extension; both receive the same
                // JSON text.
                SaveFileDialog saveFileDialog = DialogUtils.getSaveFileDialog("Json files (*.json)|*.json|Text files (*.txt)|*.txt", "json", startUpPath);
                if (saveFileDialog.ShowDialog() == true)
                {
                    try
                    {
                        // CreateText replaces any existing file at that path. Any exception from
                        // creating, serializing or writing lands in the catch below and is shown
                        // as a dialog.
                        var myFile = System.IO.File.CreateText(saveFileDialog.FileName);
                        // The snapshot is taken only after the user has confirmed a file name, so
                        // it reflects the graphs at that moment.
                        string text = JsonConvert.SerializeObject(LoadConfiguration.GetLoadConfigurationModel());
                        myFile.WriteLine(text);
                        myFile.Close();
                    }
                    catch (Exception)
                    {
                        new ModernDialog
                        {
                            Content = "Issue with saving configuration file"
                        }.ShowDialog();
                    }

                }
            }
        }

        /// <summary>
        /// Returns the parsed model for the chosen file; when the dialog is cancelled it returns a
        /// new empty model.
        /// </summary>
        public LoadConfigurationModel OpenConfiguration()
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = DialogUtils.getOpenFileDialog("Json files (*.json)|*.json|Text files (*.txt)|*.txt", startUpPath);
            openFileDialog.DefaultExt = "json";
            if (openFileDialog.ShowDialog() == true)
            {
                return ReadConfiguration(openFileDialog.FileName);
            }
            return new LoadConfigurationModel();
        }

        /// <summary>
        /// FileUtils.ReadAllText returns the text in Item1 and a state in Item2. Only ERROR_NONE
        /// goes on to parsing; any other state falls through to an empty model without showing a
        /// dialog here.
        /// </summary>
        public LoadConfigurationModel ReadConfiguration(string fileName)
        {
            var result = FileUtils.ReadAllText(fileName);
            if (result.Item2 == Enums.FileActionState.ERROR_NONE)
            {
                try
                {
                    // JSON text of "null" deserializes to null, which is returned as is; the null
                    // checks below keep that case from throwing.
                    LoadConfigurationModel configurationModel = JsonConvert.DeserializeObject<LoadConfigurationModel>(result.Item1);

                    if(configurationModel != null && configurationModel.DefaultConfigModel != null)
                    {
                        // For each position that exists and has a pVMModel, ShowBoth turns on both
                        // ShowCharge and ShowDisCharge. ShowBoth itself is left unchanged.
                        // Positions missing from the file, such as the three unset ones in a
                        // single-graph save, are skipped.
                        if (configurationModel.DefaultConfigModel.BottomRight != null && configurationModel.DefaultConfigModel.BottomRight.pVMModel != null && configurationModel.DefaultConfigModel.BottomRight.pVMModel.ShowBoth)
                        {
                            configurationModel.DefaultConfigModel.BottomRight.pVMModel.ShowCharge = true;
                            configurationModel.DefaultConfigModel.BottomRight.pVMModel.ShowDisCharge = true;
                        }
                        if (configurationModel.DefaultConfigModel.TopRight != null && configurationModel.DefaultConfigModel.TopRight.pVMModel != null && configurationModel.DefaultConfigModel.TopRight.pVMModel.ShowBoth)
                        {
                            configurationModel.DefaultConfigModel.TopRight.pVMModel.ShowCharge = true;
                            configurationModel.DefaultConfigModel.TopRight.pVMModel.ShowDisCharge = true;
                        }
                        if (configurationModel.DefaultConfigModel.TopLeft != null && configurationModel.DefaultConfigModel.TopLeft.pVMModel != null && configurationModel.DefaultConfigModel.TopLeft.pVMModel.ShowBoth)
                        {
                            configurationModel.DefaultConfigModel.TopLeft.pVMModel.ShowCharge = true;
                            configurationModel.DefaultConfigModel.TopLeft.pVMModel.ShowDisCharge = true;
                        }
                        if (configurationModel.DefaultConfigModel.BottomLeft != null && configurationModel.DefaultConfigModel.BottomLeft.pVMModel != null && configurationModel.DefaultConfigModel.BottomLeft.pVMModel.ShowBoth)
                        {
                            configurationModel.DefaultConfigModel.BottomLeft.pVMModel.ShowCharge = true;
                            configurationModel.DefaultConfigModel.BottomLeft.pVMModel.ShowDisCharge = true;
                        }
                    }

                    return configurationModel;
                }
                catch (Exception)
                {
                    // A parse failure is reported here, and the method then returns a new empty
                    // model.
                    new ModernDialog
                    {
                        Content = "Issue with loading configuration file"
                    }.ShowDialog();
                }
            }
            return new LoadConfigurationModel();
        }
    }
}

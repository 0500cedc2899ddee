using System.Collections.Generic;
using System.Linq;
using System.Windows;
using UHPC_Plot.Model;
using UHPC_Plot.UHPC_File;
using UHPC_Plot.UserControls;
using UHPC_Plot.ViewModels;

namespace UHPC_Plot
{
    /// <summary>
    /// The main window's graphs: the four graphs of MainGraphView and the enlarged single graph.
    /// It implements the partial methods that MainWindow.xaml.cs calls.
    /// </summary>
    public partial class MainWindow
    {
        public static MainGraphView mainGraphView;

        private GraphControl singleGraph;

        /// <summary>
        /// Every graph that draws files: the four graphs and the single graph when it is open.
        /// </summary>
        private IEnumerable<GraphControl> AllGraphs => singleGraph == null ? mainGraphView.Graphs : mainGraphView.Graphs.Concat(new[] { singleGraph });

        partial void CreateGraphs()
        {
            mainGraphView = new MainGraphView();
            MultiGraphHost.Content = mainGraphView;
            // The graphs take their view models on their own Loaded, which comes after this one.
            mainGraphView.Loaded += (s, e) => Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new System.Action(() =>
            {
                if (ChartSettings.LoadedSettings.UserViewsMap.TryGetValue(ChartSettings.LoadedSettings.SelectedUserView, out UserView view) && view != null)
                    ApplyUserView(view);
            }));
        }

        partial void AddFilesToGraphs(List<UHPCFile> files)
        {
            foreach (GraphControl graph in AllGraphs)
            {
                graph.AddAllFilesToGraph(files);
                ((PlotViewModel)graph.DataContext).ResetZoom();
            }
        }

        partial void RefreshGraphs()
        {
            foreach (GraphControl graph in AllGraphs)
            {
                graph.RemoveAllGraphsFromGrid();
                graph.AddAllFilesToGraph(UHPCFileList.ToList());
            }
        }

        partial void ResetGraphZoom(bool groupStatisticsOnly)
        {
            foreach (GraphControl graph in AllGraphs)
            {
                var pvm = (PlotViewModel)graph.DataContext;
                if (!groupStatisticsOnly || (pvm.Summary && pvm.pVMModel.ShowGroupStatistics))
                    pvm.ResetZoom();
            }
        }

        /// <summary>
        /// Shows the single graph panel, or the four graphs; with SingleGraphOnly the top left
        /// graph is the single graph.
        /// </summary>
        partial void ShowGraphPanel(bool single)
        {
            if (single)
                ShowSingleGraphPanel(true, mainGraphView.graph1, mainGraphView.TopLeft);
            else
                HomeGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Enlarges a graph: a new graph over a copy of its view model fills the graph area.
        /// </summary>
        /// <param name="resetZoom">Whether the enlarged graph is fitted to its data</param>
        public void ShowSingleGraphPanel(bool resetZoom, GraphControl graph, PlotViewModel pvm)
        {
            (singleGraph?.DataContext as PlotViewModel)?.Dispose();
            var copy = pvm.Copy(new PlotViewModel(), pvm.UHPCFile);
            copy.pVMModel.XAxisUnit = pvm.pVMModel.XAxisUnit;
            copy.pVMModel.YAxisUnit = pvm.pVMModel.YAxisUnit;
            copy.pVMModel.ShowGroupStatistics = pvm.pVMModel.ShowGroupStatistics;
            singleGraph = new GraphControl { DataContext = copy };
            SingleGraphHost.Content = singleGraph;
            HomeGrid.Visibility = Visibility.Visible;
            singleGraph.Loaded += (s, e) =>
            {
                singleGraph.AddAllFilesToGraph(UHPCFileList.ToList());
                if (resetZoom)
                    copy.ResetZoom();
            };
        }

        /// <summary>
        /// The Apply to All button of the Set Axes dialog: the limits go to every graph.
        /// </summary>
        public static void ApplyAxesPropertiesToAll(SetAxesControl setAxesControl)
        {
            foreach (GraphControl graph in INSTANCE.AllGraphs)
                graph.SetAxesToGraphControl(setAxesControl);
        }

        partial void CollectGraphDetails(List<GraphDetails> graphDetails)
        {
            graphDetails.AddRange(mainGraphView.Graphs.Select(g => g.GetAsGraphDetails()));
        }

        partial void ApplyUserView(UserView view)
        {
            initializeLock = true;
            for (int i = 0; i < view.GraphDetailsList.Count && i < 4; i++)
                mainGraphView.Graphs[i].SetFromGraphDetails(view.GraphDetailsList[i]);
            initializeLock = false;
            RefreshGraphs();
        }

        /// <summary>
        /// The graphs leave out the files of the groups collapsed in the file list, and are drawn
        /// again when those groups change.
        /// </summary>
        partial void ApplyCollapsedGroups()
        {
            List<int> collapsed = groupingUtils.GroupCollapsedState.Where(g => g.Value).Select(g => g.Key).OrderBy(id => id).ToList();
            List<PVMModel> models = AllGraphs.Select(g => ((PlotViewModel)g.DataContext).pVMModel)
                .Where(m => !m.CollapsedGroups.Where(g => g.Value).Select(g => g.Key).OrderBy(id => id).SequenceEqual(collapsed)).ToList();
            models.ForEach(m => m.CollapsedGroups = collapsed.ToDictionary(id => id, id => true));
            if (models.Count > 0)
                RefreshGraphs();
        }

        private void HighlightFile(object listItem, bool highlight)
        {
            string fileName = ((listItem as FrameworkElement)?.DataContext as UHPCFile)?.getFileName();
            foreach (GraphControl graph in AllGraphs)
            {
                if (highlight)
                    graph.Highlight(fileName);
                else
                    graph.RemoveHighlight(fileName);
            }
        }

        partial void SaveFileListAndPreset()
        {
            new LoadConfiguration().SaveConfiguration();
        }

        /// <summary>
        /// Loads the files of a saved file list and sets the graphs as they were saved.
        /// </summary>
        partial void LoadFileListAndPreset()
        {
            LoadConfigurationModel configuration = new LoadConfiguration().OpenConfiguration();
            if (configuration == null || configuration.UHPCFileModelList.Count == 0)
                return;

            UHPCFileList.Clear();
            RefreshGraphs();
            LoadFiles(configuration.UHPCFileModelList.Select(m => m.FullFileName).ToList(), configuration.UHPCFileModelList);
            DefaultConfigModel graphs = configuration.DefaultConfigModel;
            if (graphs == null)
                return;

            GraphModel[] models = { graphs.TopLeft, graphs.TopRight, graphs.BottomLeft, graphs.BottomRight };
            initializeLock = true;
            for (int i = 0; i < 4; i++)
            {
                if (models[i] == null)
                    continue;
                GraphControl graph = mainGraphView.Graphs[i];
                if (models[i].SavedGraphDetails != null)
                    graph.SetFromGraphDetails(models[i].SavedGraphDetails);
                if (models[i].pVMModel != null)
                    ((PlotViewModel)graph.DataContext).pVMModel = models[i].pVMModel;
                if (models[i].StoredAxesMinMax != null)
                    graph.SetAxesToGraphControl(new SetAxesControl(models[i].StoredAxesMinMax, 0, 0, 0, 0, models[i].IsXAxesLogScaled, models[i].IsYAxesLogScaled));
            }
            initializeLock = false;
            ShowGraphPanel(graphs.SingleGraphMode);
        }
    }
}

using System.Collections.Generic;
using System.Windows.Controls;
using UHPC_Plot.ViewModels;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// The four graphs of the main window, each over its own PlotViewModel: voltage against
    /// capacity and the coulombic efficiency, charge and discharge capacity per cycle by default.
    /// </summary>
    public partial class MainGraphView : UserControl
    {
        public PlotViewModel TopLeft { get; } = new PlotViewModel();
        public PlotViewModel TopRight { get; } = new PlotViewModel();
        public PlotViewModel BottomLeft { get; } = new PlotViewModel();
        public PlotViewModel BottomRight { get; } = new PlotViewModel();

        public MainGraphView()
        {
            TopLeft.CellDataInit();
            TopRight.Summary = true;
            TopRight.CycleDataInit();
            BottomLeft.Summary = true;
            BottomLeft.YAxisSummaryDefault = "Charge Capacity";
            BottomLeft.CycleDataInit();
            BottomRight.Summary = true;
            BottomRight.YAxisSummaryDefault = "Discharge Capacity";
            BottomRight.CycleDataInit();
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// The graphs in view order: top left, top right, bottom left, bottom right.
        /// </summary>
        public List<GraphControl> Graphs => new List<GraphControl> { graph1, graph2, graph3, graph4 };
    }
}

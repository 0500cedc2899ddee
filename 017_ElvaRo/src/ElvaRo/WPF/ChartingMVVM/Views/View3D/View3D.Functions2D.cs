using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Grids;
using ElvaRo.WPF.ChartingMVVM.Legends;
using ElvaRo.WPF.ChartingMVVM.Series2D;
using ElvaRo.WPF.ChartingMVVM.SeriesCursors;
using ElvaRo.WPF.ChartingMVVM.SeriesMarkers;
using ElvaRo.WPF.ChartingMVVM.Texts;
using ElvaRo.RenderingDefinitions;
using System.Windows;
using System.Windows.Threading;
using SharpDX.Direct3D9;
using Chart = ElvaRo.WPF.ChartingMVVM.LanneRen;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    public partial class View3D
    {
    }
}

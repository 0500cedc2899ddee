using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Grids;
using ElvaRo.WPF.ChartingMVVM.Legends;
using ElvaRo.WPF.ChartingMVVM.SeriesCursors;
using ElvaRo.WPF.ChartingMVVM.SeriesMarkers;
using ElvaRo.WPF.ChartingMVVM.Texts;
using ElvaRo.WPF.ChartingMVVM.Tools;
using SharpDX.DXGI;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Mathematics.Interop;
using Point = System.Windows.Point;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    public partial class View3D
    {
    }
}

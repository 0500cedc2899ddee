using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.RenderingDefinitions;
using System.Windows;
using System.Windows.Threading;
using SharpDX.Direct3D9;
using Chart = ElvaRo.WPF.ChartingMVVM.LightningChart;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    public partial class View3D
    {
    }
}

using ElvaRo.WPF.ChartingMVVM.Axes;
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

using System.Windows;
using Windows = System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.RenderingDefinitions;
using Microsoft.Win32.SafeHandles;
using SharpDX;
using Ray = SharpDX.Ray;
using Vector3 = SharpDX.Vector3;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    public partial class View3D
    {
    }
}

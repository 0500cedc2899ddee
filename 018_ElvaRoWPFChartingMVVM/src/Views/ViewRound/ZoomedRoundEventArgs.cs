using System.Windows.Media.Media3D;
using ElvaRo.WPF.ChartingMVVM.ObjectTransforms;
using ElvaRo.WPF.ChartingMVVM.Projections;
using ElvaRo.WPF.ChartingMVVM.Sampling;
using ElvaRo.WPF.ChartingMVVM.Styles;
using System.Windows.Media.Effects;
using ElvaRo.WPF.ChartingMVVM.PlottingModel;
using ElvaRo.WPF.ChartingMVVM.TitlesAndLegends;
using ElvaRo.WPF.ChartingMVVM.DashManagerModel;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Geometries;
using ElvaRo.WPF.ChartingMVVM.Geometries.RenderInsructions;
using WpfSeriesGL.PlottingModel.Inst;
using WpfSeriesGL.PlottingModel;
using ElvaRo.WPF.ChartingMVVM.Projections.Euler;
using ElvaRo.WPF.ChartingMVVM.ImageTextCaching;
using ElvaRo.WPF.ChartingMVVM.Projections.Contributors;
using ElvaRo.WPF.ChartingMVVM.Lib;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewRound
{
    /// <summary>
    /// Event arguments for zoomed event ZoomedRound
    /// </summary>
    public class ZoomedRoundEventArgs:AfterPropChangeEventArgs<float>
    {
    }
}

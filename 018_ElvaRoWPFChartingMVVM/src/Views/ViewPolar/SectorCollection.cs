using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Legends;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.IgnoredGapMarkers;
using ElvaRo.WPF.ChartingMVVM.Axis;
using ElvaRo.WPF.ChartingMVVM.SeriesBase;
using ElvaRo.WPF.ChartingMVVM.SeriesBase.Views;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
    /// <summary>
    /// Typed list of sectors for polar views. All of its behaviour comes from
    /// ChildObjectCollection.
    /// </summary>
    public class SectorCollection : ChildObjectCollection<Sector>
    {
    }
}

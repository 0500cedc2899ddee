/*
 * Typed child collection for Sector objects, adding nothing beyond what ChildObjectCollection
 * supplies.
 */
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
    public class SectorCollection : ChildObjectCollection<Sector>
    {
    }
}

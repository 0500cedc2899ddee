using System.Windows.Media.Media3D;
using System.Windows.Media.Effects;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewRound
{
    /// <summary>
    /// Event arguments for panned event PannedRound
    /// </summary>
    public class PannedRoundEventArgs:AfterPropChangeEventArgs<PointUnitCircle>
    {
    }
}

using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using System.ComponentModel;
using System.Linq;
using ElvaRo.WPF.BindableCharting;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// Only has a getter, so callers read the coloring target but cannot change it through this
    /// interface.
    /// </summary>
    interface IPerPointColoredSeries
    {
        PointColoringTarget PointColoringTaget { get;  }
    }
}

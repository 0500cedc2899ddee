using System.Windows;

using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Axes.Axis3D;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Palettes;
using ElvaRo.WPF.BindableCharting.FillPatterns;
using ElvaRo.WPF.BindableCharting.SeriesOptions;
using ElvaRo.WPF.BindableCharting.EventMarkers;
using ElvaRo.WPF.BindableCharting.Shadows;
using ElvaRo.WPF.BindableCharting.Tools;

using ElvaRo.WPF.BindableCharting.Series3D;

using ElvaRo.WPF.BindableCharting.InternalUtils;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.MouseInteraction;
using ElvaRo.WPF.BindableCharting.Chart3D;
using ElvaRo.WPF.BindableCharting.SingleChart;
using ElvaRo.WPF.BindableCharting.Chart;
using ElvaRo.WPF.BindableCharting.ChartTypes;
using System.Windows.Threading;
using ElvaRo.WPF.BindableCharting.BarCharts;
using ElvaRo.WPF.BindableCharting.Axes3D;
using ElvaRo.WPF.BindableCharting.Palettes3D;
using ElvaRo.WPF.BindableCharting.RenderableSeries2D;
using ElvaRo.WPF.BindableCharting.RenderableSeries3D;

using ElvaRo.Common.Internal2DGraphics;

using ElvaRo.WPF.BindableCharting.InternalUtils.Math;

using ElvaRo.WPF.BindableCharting.LicenseProvision;

using ElvaRo.WPF.BindableCharting.InternalUtils.Math;



using ElvaRo.WPF.BindableCharting.InternalUtils;


using ElvaRo.Common;
using ElvaRo.WPF.BindableCharting.Exceptions;


namespace ElvaRo.WPF.BindableCharting.Series3D
{
    /// <summary>
    /// SurfaceGridSeries3DCollection
    /// </summary>
    public class SurfaceGridSeries3DCollection : ChildObjectCollection<SurfaceGridSeries3D>
    {

        /// <summary>
        /// Class constructor
        /// </summary>
        public SurfaceGridSeries3DCollection()
        {
            
        }

    }

}

using System.Windows;

using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.EventMarkers;

using ElvaRo.WPF.BindableCharting.Series3D;

using ElvaRo.WPF.BindableCharting.Titles;
using System.Windows.Threading;









using ElvaRo.Common;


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

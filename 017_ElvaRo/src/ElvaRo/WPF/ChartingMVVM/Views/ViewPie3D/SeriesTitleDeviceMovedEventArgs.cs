using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D
{
    /// <summary>
    /// Event arguments for mouse movement over a series title.
    /// </summary>
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Series where title the mouse pointer has moved.
        /// </summary>
        public PieSlice Series;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesTitleDeviceMovedEventArgs()
        {
        }
    }
}

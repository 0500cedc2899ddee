using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
    /// <summary>
    /// SeriesTitleDeviceMovedEventArgs class
    /// </summary>
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Series
        /// </summary>
        public PieSlice Series;
    }
}

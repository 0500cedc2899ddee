using ElvaRo.WPF.ChartingMVVM.SeriesPolar;

namespace ElvaRo.WPF.ChartingMVVM.SeriesPolar
{
    /// <summary>
    /// Event arguments for colouring and shaping individual points (Polar chart)
    /// </summary>
    public class CustomLinePointColoringAndShapingPolarEventArgs : CustomLinePointColoringAndShapingBaseEventArgs
    {
        /// <summary>
        /// The series whose points are being coloured and shaped.
        /// </summary>
        public SeriesBasePolar Series;
    }
}

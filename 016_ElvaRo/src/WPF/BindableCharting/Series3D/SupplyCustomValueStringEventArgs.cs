namespace ElvaRo.WPF.BindableCharting.Series3D
{
    /// <summary>
    /// Class containing numeric values of custom value label.
    /// </summary>
    public class SupplyCustomValueStringEventArgs : ChartEventArgs
    {
        /// <summary>
        /// <see cref="SeriesBase3D"/> requesting custom strings.
        /// </summary>
        public SeriesBase3D Series;
        /// <summary>
        /// Coordinate value.
        /// </summary>
        public double Value = double.NaN;
        /// <summary>
        /// String where to write the custom value string.
        /// </summary>
        public string ValueAsString = "";
    }
}

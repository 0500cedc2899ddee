namespace ElvaRo.WinForms.Charting.Series3D
{
    /// <summary>
    /// Arguments of <see cref="AxisY.SupplyCustomValueString"/>.
    /// </summary>
    public class SupplyCustomValueStringEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Series assigned to the axis.
        /// Useful for changing value string appearance of certain series.
        /// If axis has multiple series, user may for example change value string appearance for 1 series, while left
        /// other series untouched.
        /// </summary>
        public SeriesBase3D Series;

        /// <summary>
        /// Value that will be converted to string.
        /// </summary>
        public double Value = double.NaN;

        /// <summary>
        /// Specify entire value string here.
        /// </summary>
        public string ValueAsString = "";
    }
}

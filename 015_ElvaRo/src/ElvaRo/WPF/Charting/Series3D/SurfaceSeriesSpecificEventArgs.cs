namespace ElvaRo.WPF.Charting.Series3D
{
    /// <summary>
    /// Contains information of event SupplCustomValueString (3D series)
    /// </summary>
    public class SupplyCustomValueStringEventArgs : ChartEventArgs
    {
        /// <summary>
        /// The series request this information
        /// </summary>
        public SeriesBase3D Series;

        /// <summary>
        /// value which data should be converted to text
        /// </summary>
        public double Value = double.NaN;
        
        /// <summary>
        /// Value as a string. If not supplied, a automatic conversion will be done using ValueConversionPrecision. 
        /// </summary>
        public string ValueAsString = "";
    }

    /// <summary>
    /// Contains information for event TraceCellChanged and TraceCellChanged2 (surface series specific)
    /// </summary>
    public class TraceCellChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// The series triggering the event
        /// </summary>
        public SurfaceSeries3DBase Series;

        /// <summary>
        /// The X index value of the point selected
        /// </summary>
        public int NewColumn;

        /// <summary>
        /// The Y index value of the point selected
        /// </summary>
        public int NewRow;
    }
}

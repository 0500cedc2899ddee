namespace UHPC_Plot.Model
{
    /// <summary>
    /// What one graph of a saved view shows: its axes and units, the kind of data, the cell data
    /// filters or group statistics, and its normalisation.
    /// </summary>
    public class GraphDetails
    {
        public GraphDetails()
        {
        }

        public GraphDetails(string xAxis, string xAxisUnit, string yAxis, string yAxisUnit, bool isCellData)
        {
            XAxis = xAxis;
            XAxisUnit = xAxisUnit;
            YAxis = yAxis;
            YAxisUnit = yAxisUnit;
            IsCellData = isCellData;
        }

        public string XAxis { get; set; }
        public string XAxisUnit { get; set; }
        public string YAxis { get; set; }
        public string YAxisUnit { get; set; }
        public bool IsCellData { get; set; }
        public bool ShowCellDataCharge { get; set; } = true;
        public bool ShowCellDataDischarge { get; set; } = true;
        public bool ShowCellDataOCV { get; set; } = true;
        public bool ShowGroupStatistics { get; set; }

        /// <summary>
        /// The cell data filter of views saved before the three filter flags; NONE when the flags
        /// hold it.
        /// </summary>
        public Enums.CellDataType SelectedCellDataType { get; set; } = Enums.CellDataType.NONE;

        public NormalizationConfigurationModel NormalizationSettings { get; set; } = new NormalizationConfigurationModel();
    }
}

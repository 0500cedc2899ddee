namespace UHPC_Plot.Model
{
    /// <summary>
    /// One graph of a saved configuration: its axes, data kind, state, limits and details.
    /// </summary>
    public class GraphModel
    {
        public string XTitle { get; set; }
        public string YTitle { get; set; }
        public bool IsSummary { get; set; }
        public PVMModel pVMModel { get; set; }
        public AxesMinMax StoredAxesMinMax { get; set; }
        public bool IsXAxesLogScaled { get; set; }
        public bool IsYAxesLogScaled { get; set; }
        public GraphDetails SavedGraphDetails { get; set; }
    }
}

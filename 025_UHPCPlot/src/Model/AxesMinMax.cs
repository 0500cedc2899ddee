namespace UHPC_Plot.Model
{
    /// <summary>
    /// Axis limits set by the user. A limit whose Checked flag is off follows the data.
    /// </summary>
    public class AxesMinMax
    {
        public double XAxisMin { get; set; }
        public double XAxisMax { get; set; }
        public double YAxisMin { get; set; }
        public double YAxisMax { get; set; }
        public bool MinXChecked { get; set; }
        public bool MaxXChecked { get; set; }
        public bool MinYChecked { get; set; }
        public bool MaxYChecked { get; set; }
    }
}

using System.Collections.Generic;

namespace UHPC_Plot.Model
{
    /// <summary>
    /// One group's exported statistics rows: cycle, X, the centre trace, the band and, for box and
    /// whisker, the quartiles.
    /// </summary>
    public class GroupExportData
    {
        public string GroupName { get; set; }
        public List<int> CycleList { get; } = new List<int>();
        public List<double> XList { get; } = new List<double>();
        public List<double> YCenterList { get; } = new List<double>();
        public List<double> YHighList { get; } = new List<double>();
        public List<double> YLowList { get; } = new List<double>();
        public List<double> YQ1List { get; } = new List<double>();
        public List<double> YQ3List { get; } = new List<double>();
    }
}

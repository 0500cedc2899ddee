using System.Collections.Generic;

namespace UHPC_Plot.Model
{
    /// <summary>
    /// One file's exported rows: the cycle, X and Y value of each point.
    /// </summary>
    public class XYFileLists
    {
        public XYFileLists(List<int> cycleList, List<double> xList, List<double> yList)
        {
            CycleList = cycleList;
            XList = xList;
            YList = yList;
        }

        public List<int> CycleList { get; }
        public List<double> XList { get; }
        public List<double> YList { get; }
    }
}

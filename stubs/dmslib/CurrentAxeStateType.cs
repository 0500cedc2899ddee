// Stand-in for dmslib (outside DMS code, not in the repo): the current X range and Y axis ranges of a chart.
using System.Collections.Generic;

namespace dmslib
{
  public class CurrentAxeStateType
  {
    public double XMin = 0;
    public double XMax = 0;
    public List<CurrentYAxisType> YAxes = new List<CurrentYAxisType>();
    public List<MinMaxDoubleType> channelsMinMax = new List<MinMaxDoubleType>();
  }
}

// Stand-in for dmslib (outside DMS code, not in the repo): the current range of one Y axis.
namespace dmslib
{
  public class CurrentYAxisType
  {
    public double Min = -1;
    public double Max = -1;
  }
}
